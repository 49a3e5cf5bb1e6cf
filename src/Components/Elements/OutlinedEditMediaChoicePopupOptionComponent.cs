/*
 * Shows the option's highlight image only while the button is selected. Selection enables
 * ButtonImage and deselection disables it, with no sprite or text changes.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedEditMediaChoicePopupOptionComponent : MonoBehaviour
    {
        public CustomButton Button;
        public Image ButtonImage;

        public void Awake()
        {
            // Only a missing onClick event is created, so existing listeners stay in place.
            if (Button.onClick == null)
            {
                Button.onClick = new Button.ButtonClickedEvent();
            }

            Button.OnSelected += SelectButton();
            Button.OnDeselected += DeselectButton();
        }

        private Action SelectButton()
        {
            return () =>
            {
                ButtonImage.enabled = true;
            };
        }

        private Action DeselectButton()
        {
            return () =>
            {
                ButtonImage.enabled = false;
            };
        }
    }
}
