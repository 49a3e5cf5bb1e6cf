namespace Assets.Scripts.Components.Settings.Models
{
    /// <summary>
    /// One row of a settings section.
    /// </summary>
    public abstract class SettingsModel
    {
    }
}
