/*
 * Playback switches for one launch: demo trailers, Blu-ray menu and resume all default to allowed
 * and stay settable so a helper can turn one off later, while SceneTimers is fixed at construction
 * and null means no scene range.
 */
namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public class PlayBackOptions
    {
        public bool DemoTrailerAllowed { get; set; }
        public bool BlurayMenuAllowed { get; set; }
        public bool ResumePlayingAllowed { get; set; }
        public SceneTimers SceneTimers { get; private set; }

        public PlayBackOptions(bool demoTrailerAllowed = true,
                               bool blurayMenuAllowed = true,
                               bool resumePlayingAllowed = true, SceneTimers sceneTimers = null)
        {
            DemoTrailerAllowed = demoTrailerAllowed;
            BlurayMenuAllowed = blurayMenuAllowed;
            ResumePlayingAllowed = resumePlayingAllowed;
            SceneTimers = sceneTimers;
        }
    }
}
