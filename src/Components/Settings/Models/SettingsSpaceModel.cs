namespace Assets.Scripts.Components.Settings.Models
{
    /// <summary>
    /// A gap between two groups of rows.
    /// </summary>
    public class SettingsSpaceModel : SettingsModel
    {
    }
}
