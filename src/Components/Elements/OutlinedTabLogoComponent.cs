/*
 * Styles a tab button. The CustomButton's selection state toggles the selector image, while
 * callers set the background's visibility separately through ChangeBackgroundStatus.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedTabLogoComponent : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _selector;
        [SerializeField] private Image _logo;
        [SerializeField] private CustomButton _customButton;

        // The delegates added in Awake, kept to be removed in OnDestroy.
        private Action _onSelected;
        private Action _onDeselected;

        public void Awake()
        {
            if (_customButton.onClick == null)
            {
                _customButton.onClick = new Button.ButtonClickedEvent();
            }

            // The delegates are stored and subscribed in one step, so OnDestroy removes these
            // exact instances.
            _customButton.OnSelected += _onSelected = SelectButton();
            _customButton.OnDeselected += _onDeselected = DeselectButton();   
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
            // Sets the alpha of the CanvasGroup on the background object, so a value of 0 also
            // hides its children; true gives 1 and false gives 0. A CanvasGroup has to be present
            // on that object.
            _background.GetComponent<CanvasGroup>().alpha = status ? 1 : 0;
        }

        /// <summary>
        /// Removes the delegates added in Awake.
        /// </summary>
        public void OnDestroy()
        {
            _customButton.OnSelected -= _onSelected;
            _customButton.OnDeselected -= _onDeselected;
        }
    }
}
