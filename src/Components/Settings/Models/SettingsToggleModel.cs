using System;

namespace Assets.Scripts.Components.Settings.Models
{
    /// <summary>
    /// A toggle row with its starting value and the handler of its changes.
    /// </summary>
    public class SettingsToggleModel : SettingsModel
    {
        public string LabelKey { get; private set; }

        public bool Value { get; private set; }

        public Action<bool> OnValueChanged { get; private set; }

        public SettingsToggleModel(string labelKey, bool value, Action<bool> onValueChanged)
        {
            LabelKey = labelKey;
            Value = value;
            OnValueChanged = onValueChanged;
        }
    }
}
