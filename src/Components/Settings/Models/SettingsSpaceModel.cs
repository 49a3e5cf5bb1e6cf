namespace Assets.Scripts.Components.Settings.Models
{
    public class SettingsSpaceModel : SettingsModel
    {

    }
}
