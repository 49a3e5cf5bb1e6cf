/*
 * Browsing errors; FirmwareNotFound comes first, so it is the default value.
 */
namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public enum BrowsingError
    {
        FirmwareNotFound,

        OldFirmware,
    }
}
