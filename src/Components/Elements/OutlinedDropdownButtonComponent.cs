/*
 * Applies outline styling to a dropdown button by swapping sprites only; the text colour is never
 * changed, and the subscriptions happen in Start rather than Awake.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedDropdownButtonComponent : MonoBehaviour
    {
        public CustomButton Button;
        public Text ButtonText;
        public Image ButtonImage;

        public void Start()
        {
            // An existing onClick is kept along with its listeners; only a missing one is
            // replaced.
            if (Button.onClick == null)
            {
                Button.onClick = new Button.ButtonClickedEvent();
            }

            Button.OnSelected += SelectButton();
            Button.OnDeselected += DeselectButton();
            Button.OnClick += OnClickButton();
        }

        private Action<int> OnClickButton()
        {
            // A click shows the selected sprite, so after a click the button keeps looking
            // selected until the next deselect event.
            return index =>
            {
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-dropdown-button-selected");
            };
        }

        private Action SelectButton()
        {
            return () =>
            {
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-dropdown-button-selected");
            };
        }

        private Action DeselectButton()
        {
            return () =>
            {
                ButtonImage.sprite = Resources.Load<Sprite>("ContextualViews/PopupWindows/Buttons/Outline/outline-dropdown-button-unselected");
            };
        }
    }
}
