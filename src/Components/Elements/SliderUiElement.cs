/*
 * Slider model: the initial value, the range, the whole-number flag, and a callback for each
 * change.
 */
using System;

namespace Assets.Scripts.Components.Elements
{
    public class SliderUiElement : UiElement
    {
        public float Value;
        public float MinValue;
        public float MaxValue;
        public bool IntValuesOnly;

        public Action<float> OnValueChanged;
    }
}
