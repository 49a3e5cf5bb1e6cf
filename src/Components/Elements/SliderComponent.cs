/*
 * Binds a SliderUiElement to a Slider and keeps a numeric input field in sync in both directions.
 * Init copies the range and the whole-number mode, shows min and max with two decimals, and wires
 * up the element's change callback. Start then restricts the field to decimal input with no line
 * breaks.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class SliderComponent : ElementComponent
    {
        private SliderUiElement _sliderUiElement;
        public Slider Slider;
        public Text MinValueCaption;
        public Text MaxValueCaption;
        public InputField Inputfield;

        public Action<float> OnUpdate;

        void Start()
        {
            Init();
            
            Inputfield.onValidateInput = InputFieldExtension.ValidateNoNewLine;
            Inputfield.contentType = InputField.ContentType.DecimalNumber;
        }

        public override void Init()
        {
            // The type check comes before base.Init, so an element that is not a slider leaves
            // even the caption unset.
            _sliderUiElement = UiElement as SliderUiElement;

            if (_sliderUiElement == null)
            {
                return;
            }

            base.Init();

            Inputfield.onEndEdit = new InputField.SubmitEvent();
            Slider.onValueChanged = new Slider.SliderEvent();
            Slider.minValue = _sliderUiElement.MinValue;
            Slider.maxValue = _sliderUiElement.MaxValue;
            Slider.wholeNumbers = _sliderUiElement.IntValuesOnly;
            MinValueCaption.text = _sliderUiElement.MinValue.ToString("F");
            MaxValueCaption.text = _sliderUiElement.MaxValue.ToString("F");

            // Typed text goes through the slider, which clamps it to the range and rounds it when
            // only whole numbers are allowed; the slider listener then writes the result back.
            // With a max of 10, typing 25 shows 10.00.
            Inputfield.onEndEdit.AddListener(val => { Slider.value = (float)Convert.ToDecimal(val); });
            Slider.onValueChanged.AddListener(val => { Inputfield.text = val.ToString("F"); });
            

            if (_sliderUiElement.OnValueChanged != null)
            {
                Slider.onValueChanged.AddListener(_sliderUiElement.OnValueChanged.Invoke);
            }

            // Set last so both listeners run for the initial value; a value that the slider
            // already holds sends no change, so it is sent here.
            float heldValue = Slider.value;
            Slider.value = _sliderUiElement.Value;
            if (Slider.value == heldValue)
            {
                Slider.onValueChanged.Invoke(Slider.value);
            }
        }

        public override Selectable MainSelectable => Slider;
    }
}
