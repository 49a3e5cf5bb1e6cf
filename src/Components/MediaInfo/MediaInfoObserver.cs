using System;

namespace Assets.Scripts.Components.MediaInfo
{
    public class MediaInfoObserver
    {
        public static MediaInfoObserver Instance { get; private set; }

        public event Action<MediaInfoResultContainer> OnMediaInfoCompleted;
    }
}
