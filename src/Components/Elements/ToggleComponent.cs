/*
 * Binds a ToggleUiElement to a Toggle by setting its initial state and then swapping in a fresh
 * change event that carries only the element's callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{    
    public class ToggleComponent : ElementComponent
    {
        private ToggleUiElement _toggleUiElement;
        public Toggle Toggle;

        void Start()
        {
            Init();
        }

        public override void Init()
        {
            _toggleUiElement = UiElement as ToggleUiElement;
            
            if (_toggleUiElement == null)
            {
                return;
            }

            base.Init();

            // isOn is set before the callback is attached, so the callback is not called for the
            // initial value.
            Toggle.isOn = _toggleUiElement.Value;
            Toggle.onValueChanged = new Toggle.ToggleEvent();
            
            if (_toggleUiElement.OnValueChanged != null)
            {
                Toggle.onValueChanged.AddListener(_toggleUiElement.OnValueChanged.Invoke);
            }
        }

        public override Selectable MainSelectable => Toggle;
    }
}
