/*
 * Severity of a notification: error, information or warning.
 */
namespace Assets.Scripts.Components
{
    public enum NotificationType
    {
        Error,

        Information,

        Warning,
    }
}
