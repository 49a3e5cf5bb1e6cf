/*
 * Watermark modes; Hidden comes first, so it is the default value.
 */
namespace Assets.Scripts.Components
{
    public enum WatermarkMode
    {
        Hidden,

        VisisbleForCredits,
    }
}
