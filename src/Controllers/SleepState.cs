/*
 * Six sleep states; Awake comes first, so it is the default value.
 */
namespace Assets.Scripts.Controllers
{
    public enum SleepState
    {
        Awake,

        Awaking,

        FallingAsleep,

        NearlyAwake,

        NearlySleeping,

        Sleeping,
    }
}
