namespace Assets.Scripts.Components.Settings.Models
{
    /// <summary>
    /// A heading over a group of rows.
    /// </summary>
    public class SettingsTitleModel : SettingsModel
    {
        public string TitleKey { get; private set; }

        public SettingsTitleModel(string titleKey)
        {
            TitleKey = titleKey;
        }
    }
}
