using System;

namespace Assets.Scripts.Components.Settings.Models
{
    public class SettingsToggleModel : SettingsModel
    {
        public SettingsToggleModel(string labelKey, bool value, Action<bool> onValueChanged)
        {
            throw new NotImplementedException();
        }
    }
}
