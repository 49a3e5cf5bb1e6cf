using System;

namespace Assets.Scripts.Business.Services.StartVideo
{
    public static class StartVideoService
    {
        public static void SetMedia(string mediaToDisplay)
        {
            throw new NotImplementedException();
        }

        public static string MediaToDisplay { get; set; }

        public static bool UnityIsPaused { get; set; }
    }
}
