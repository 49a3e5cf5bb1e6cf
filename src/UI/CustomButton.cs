using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A button that tells its selection, its deselection and its clicks to the components that
    /// draw it.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// Raised after the click listeners, with the button's index among its siblings.
        /// </summary>
        public event Action<int> OnClick;

        public event Action OnDeselected;

        public event Action OnSelected;

        protected override void Awake()
        {
            base.Awake();
            onClick.AddListener(() => OnClick?.Invoke(transform.GetSiblingIndex()));
        }

        /// <summary>
        /// Selects this button; the button selected before it is deselected first.
        /// </summary>
        public override void Select()
        {
            var previous = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (previous == gameObject)
            {
                return;
            }

            var previousButton = previous != null ? previous.GetComponent<CustomButton>() : null;
            if (previousButton != null)
            {
                previousButton.Deselect();
            }

            base.Select();
            OnSelected?.Invoke();
        }

        public void Deselect()
        {
            OnDeselected?.Invoke();
        }
    }
}
