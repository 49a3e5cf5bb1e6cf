/*
 * A class with no members, holding no state or behaviour.
 */
namespace Assets.Scripts.Helpers
{
    public class RipAudioCodecNasHelper
    {

    }
}
