using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    /// <summary>
    /// Tab logo that shows a selector image while selected and can fade its background.
    /// </summary>
    public class OutlinedTabLogoComponent : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _selector;
        [SerializeField] private Image _logo;
        [SerializeField] private CustomButton _customButton;

        public void Awake()
        {
            if (_customButton.onClick == null)
            {
                _customButton.onClick = new Button.ButtonClickedEvent();
            }

            _customButton.OnSelected += SelectButton();
            _customButton.OnDeselected += DeselectButton();   
        }

        private Action SelectButton()
        {
            return () =>
            {
                _selector.enabled = true;
            };
        }

        private Action DeselectButton()
        {
            return () =>
            {
                _selector.enabled = false;
            };
        }

        public void ChangeBackgroundStatus(bool status)
        {
            // Needs a CanvasGroup on the background; alpha is either fully 1 or fully 0.
            _background.GetComponent<CanvasGroup>().alpha = status ? 1 : 0;
        }

        /// <summary>
        /// Each call to SelectButton and DeselectButton makes a new delegate, so these removals do
        /// not match the ones added in Awake.
        /// </summary>
        public void OnDestroy()
        {
            _customButton.OnSelected -= SelectButton();
            _customButton.OnDeselected -= DeselectButton();
        }
    }
}
