/*
 * Holds the mount path and media of the last played video in static fields shared app-wide; Set
 * overwrites both together.
 */
using Valvatro.Api.Common;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public static class LastVideoPlayedInfo
    {
        public static string VideoMountPath;

        public static Media Media;

        public static void Set(string mountpath, Media media)
        {
            VideoMountPath = mountpath;
            Media = media;
        }
    }
}
