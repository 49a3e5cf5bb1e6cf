using System.Collections.Generic;

namespace Assets.Scripts.Helpers.ScreenHelpers
{
    /// <summary>
    /// The player's TV systems by name ("AUTO" = the player's own choice, then "&lt;lines&gt;P&lt;rate&gt;"),
    /// and the one matching a video's size and integer frame rate.
    /// </summary>
    public class BestSystemLogicDirectOutputHelper
    {
        private static readonly int[] Rates = { 23, 24, 25, 29, 30, 50, 59, 60 };

        public Dictionary<string, int> AvailableSystems { get; set; }

        public BestSystemLogicDirectOutputHelper()
        {
            AvailableSystems = new Dictionary<string, int> { { "AUTO", 0 } };
            foreach (var lines in new[] { 720, 1080, 2160 })
            {
                foreach (var rate in Rates)
                {
                    // 720 lines exist at 50 and 60 Hz only.
                    if (lines != 720 || rate >= 50)
                        AvailableSystems.Add($"{lines}P{rate}", AvailableSystems.Count);
                }
            }
        }

        public int? GetSystem(string name)
        {
            int system;
            return name != null && AvailableSystems.TryGetValue(name, out system) ? system : (int?)null;
        }

        /// <summary>
        /// The smallest output holding the picture (720, 1080 or 2160 lines) at the video's rate;
        /// null when the player has no such system.
        /// </summary>
        public int? GetSystemDependingOnResolution(int width, int height, int framerate)
        {
            var lines = width > 1920 || height > 1080 ? 2160 : width > 1280 || height > 720 ? 1080 : 720;
            return GetSystem($"{lines}P{framerate}") ?? (lines == 720 ? GetSystem($"1080P{framerate}") : null);
        }
    }
}
