/*
 * Notifier output level: silent or verbose.
 */
namespace Assets.Scripts.Components
{
    public enum NotificatorMode
    {
        Silent,

        Verbose,
    }
}
