/*
 * Task kinds; RefreshMedias is the only member and the default value.
 */
namespace Assets.Scripts.Controllers.Applications
{
    public enum TaskType
    {
        RefreshMedias,
    }
}
