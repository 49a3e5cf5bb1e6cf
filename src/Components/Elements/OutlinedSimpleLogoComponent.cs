using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    /// <summary>
    /// Swaps the background sprite on select; a null sprite hides the background.
    /// </summary>
    public class OutlinedSimpleLogoComponent : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private CustomButton _customButton;
        [SerializeField] private Sprite _onSelectedSprite;
        [SerializeField] private Sprite _onUnselectedSprite;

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
                _background.sprite = _onSelectedSprite;
                _background.enabled = _onSelectedSprite != null;
            };
        }

        private Action DeselectButton()
        {
            return () =>
            {
                _background.sprite = _onUnselectedSprite;
                _background.enabled = _onUnselectedSprite != null;
            };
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

        /// <summary>
        /// Shows the unselected look without going through the button event.
        /// </summary>
        public void Deselect()
        {
            _background.sprite = _onUnselectedSprite;
            _background.enabled = _onUnselectedSprite != null;
        }

    }
}
