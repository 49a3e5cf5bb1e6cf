namespace Assets.Scripts.Components.Settings.Models
{
    public abstract class SettingsModel
    {

    }
}
