/*
 * Picture kinds; only the background kind is defined.
 */
namespace Assets.Scripts.Business.Pictures
{
    public enum PictureTypeEnum
    {
        Background,
    }
}
