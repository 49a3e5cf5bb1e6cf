namespace Assets.Scripts.Business.Services.StartVideo
{
    /// <summary>
    /// What the player shows: the media being launched (shown to the user and to remote clients)
    /// and whether the external player holds the screen, which pauses Unity.
    /// </summary>
    public static class StartVideoService
    {
        public static string MediaToDisplay { get; private set; }

        /// <summary>
        /// Set by ValvatroService from the engine's OnApplicationPause.
        /// </summary>
        public static bool UnityIsPaused { get; set; }

        public static void SetMedia(string mediaToDisplay)
        {
            MediaToDisplay = mediaToDisplay;
        }
    }
}
