/*
 * Immutable start and end offsets, in seconds, for a scene; nothing checks that end follows begin.
 */
namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class SceneTimers
    {
        public int BeginInSeconds { get; private set; }
        public int EndInSeconds { get; private set; }

        public SceneTimers(int beginInSeconds, int endInSeconds)
        {
            BeginInSeconds = beginInSeconds;
            EndInSeconds = endInSeconds;
        }
    }
}
