/*
 * Binds a Unity Button to a UiElement. After the shared caption setup, it swaps in a fresh click
 * event, which drops earlier listeners, and then attaches the element's click action if one is
 * set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class ButtonElementComponent : ElementComponent
    {
        public Button Button;

        private void Start()
        {
            Init();
        }

        public override void Init()
        {
            base.Init();

            if (Button == null || UiElement == null)
            {
                return;     
            }

            Button.onClick = new Button.ButtonClickedEvent();

            if (UiElement.OnClickAction != null)
            {
                Button.onClick.AddListener(UiElement.OnClickAction.Invoke);   
            }
        }

        public override Selectable MainSelectable => Button;
    }
}
