/*
 * Mount outcomes; the default value is BadCredentials, not Mounted.
 */
namespace Assets.Scripts.Helpers.PathHelpers
{
    public enum MountErrorCode
    {
        BadCredentials,

        BadDatabasePath,

        BadHostName,

        BadSharedFolder,

        DriveNotFound,

        Failed,

        Mounted,
    }
}
