using System;

namespace Assets.Scripts.Helpers
{
    public static class ExternalSubtitles
    {
        public static void CleanVideoSubtitle(string contextualPath)
        {
            throw new NotImplementedException();
        }
    }
}
