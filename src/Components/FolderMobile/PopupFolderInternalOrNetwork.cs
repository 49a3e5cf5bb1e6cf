/*
 * Popup asking whether to share a folder from local storage or externally. It keeps its size
 * fitted to the screen, records the choice in FolderShareType, raises OnConfirm and then destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Components.FolderMobile
{
    class PopupFolderInternalOrNetwork : MonoBehaviour
    {
        public Text title;
        public UnityEvent OnConfirm;
        public RectTransform popupRectTransform;
        public FolderShareType FolderShareType;
        public bool IsFromGtk { get; set; }

        private float _width;
        private float _height;

        void Start()
        {
            // The width is 500, or 85% of the screen when the screen is narrower than 500, so a
            // 400-pixel screen gives 340; the height is capped at 350 in the same way.
            _width = Screen.width < 500 ? (Screen.width * 0.85f) : 500;
            _height = Screen.height < 350 ? (Screen.height * 0.85f) : 350;
            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        void Update()
        {
            // Recomputed every frame so the popup follows changes in screen size or orientation.
            _width = Screen.width < 500 ? (Screen.width * 0.85f) : 500;
            _height = Screen.height < 350 ? (Screen.height * 0.85f) : 350;
            popupRectTransform.sizeDelta = new Vector2(_width, _height);
        }

        public void OnInternalPress()
        {
            this.FolderShareType = FolderShareType.LocalStorage;

            if (OnConfirm != null)
            {
                OnConfirm.Invoke();
            }

            Destroy(gameObject);
        }

        public void OnExternalPress()
        {
            // FolderShareType is set before OnConfirm so listeners can read the choice; Unity
            // defers the Destroy that follows until the end of the frame.
            this.FolderShareType = IsFromGtk ? FolderShareType.ExternalFromGtk : FolderShareType.External;

            if (OnConfirm != null)
            {
                OnConfirm.Invoke();
            }

            Destroy(gameObject);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
