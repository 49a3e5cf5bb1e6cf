/*
 * Swaps a background sprite as a CustomButton is selected or deselected, using one inspector-set
 * sprite per state; when a state has no sprite, the background is hidden instead. Deselect lets
 * callers apply the unselected look directly, without a button event.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedSimpleLogoComponent : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private CustomButton _customButton;
        [SerializeField] private Sprite _onSelectedSprite;
        [SerializeField] private Sprite _onUnselectedSprite;

        // The delegates added in Awake, kept to be removed in OnDestroy.
        private Action _onSelected;
        private Action _onDeselected;

        public void Awake()
        {
            if (_customButton.onClick == null)
            {
                _customButton.onClick = new Button.ButtonClickedEvent();
            }

            // Each assignment stores the delegate and subscribes it in one step, so OnDestroy
            // unsubscribes the very same instance.
            _customButton.OnSelected += _onSelected = SelectButton();
            _customButton.OnDeselected += _onDeselected = DeselectButton();
        }

        private Action SelectButton()
        {
            return () =>
            {
                _background.sprite = _onSelectedSprite;
                // The image is enabled only when a sprite is set, because Unity draws an Image
                // with no sprite as a plain rectangle.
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
        /// Removes the delegates added in Awake.
        /// </summary>
        public void OnDestroy()
        {
            _customButton.OnSelected -= _onSelected;
            _customButton.OnDeselected -= _onDeselected;
        }

        public void Deselect()
        {
            // Gives the same result as the deselect handler.
            _background.sprite = _onUnselectedSprite;
            _background.enabled = _onUnselectedSprite != null;
        }

    }
}
