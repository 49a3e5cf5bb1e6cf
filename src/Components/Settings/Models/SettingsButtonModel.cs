using System;

namespace Assets.Scripts.Components.Settings.Models
{
    public class SettingsButtonModel : SettingsModel
    {
        public SettingsButtonModel(string labelKey, Action onClick)
        {
            throw new NotImplementedException();
        }
    }
}
