/*
 * Behaviour modes: administrator, integrator, read-only, and read-only allowing image settings.
 */
namespace Assets.Scripts.Business
{
    public enum ValvatroBehaviourModeEnum
    {
        Administrator,

        Integrator,

        ReadOnly,

        ReadOnlyWithImagesSetting,
    }
}
