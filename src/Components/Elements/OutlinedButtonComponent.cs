/*
 * Gives a CustomButton an outline look. Awake subscribes sprite and text-colour changes to the
 * button's select, deselect and click events, and Init sets the translated label and the click
 * callback. Because Awake runs before Init, a click that comes before Init only restyles the
 * button; afterwards the callback also receives the index the button passes.
 */
using System;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedButtonComponent : MonoBehaviour
    {
        public CustomButton Button;
        public Text ButtonText;
        public Image ButtonImage;
        private Action<int> OnClick;

        public void Awake()
        {
            // onClick is only created when it is missing, so any listeners already on it are kept.
            if (Button.onClick == null)
            {
                Button.onClick = new Button.ButtonClickedEvent();
            }

            Button.OnSelected += SelectButton();
            Button.OnDeselected += DeselectButton();
            Button.OnClick += OnClickButton();
        }

        public void Init(string label, Action<int> onClick)
        {
            ButtonText.text = label;
            ButtonText.GetComponent<LocalizationComponent>().Translate();
            OnClick = onClick;
        }

        private Action<int> OnClickButton()
        {
            return index =>
            {
                // The clicked state uses black text, while the selected and deselected states both
                // use white.
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-button-clicked");
                ButtonText.color = Color.black;
                OnClick?.Invoke(index);
            };
        }

        private Action SelectButton()
        {
            return () =>
            {
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-button-selected");
                ButtonText.color = Color.white;
            };
        }

        private Action DeselectButton()
        {
            return () =>
            {
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-button-disabled");
                ButtonText.color = Color.white;
            };
        }
    }
}
