using System;

namespace Assets.Scripts.Components.Settings.Models
{
    public class SettingsTitleModel : SettingsModel
    {
        public SettingsTitleModel(string titleKey)
        {
            throw new NotImplementedException();
        }
    }
}
