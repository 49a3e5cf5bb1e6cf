/*
 * Toggle model: the initial on state and a callback for each change.
 */
using System;

namespace Assets.Scripts.Components.Elements
{
    public class ToggleUiElement : UiElement
    {
        public bool Value;
        public Action<bool> OnValueChanged;
    }
}
