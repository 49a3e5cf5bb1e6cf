/*
 * Playback kinds; Natif comes first, so it is the default value.
 */
namespace Assets.Scripts.Models.Playback
{
    public enum PlayType
    {
        Natif,

        Remote,
    }
}
