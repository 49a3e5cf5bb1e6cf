/*
 * Blu-ray menu launch choices; Always comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum BluRayLaunchMenuBehaviourEnum
    {
        Always,

        Ask,

        Never,
    }
}
