/*
 * Named input keys: four digit keys, key 8, and F6.
 */
namespace Assets.Scripts.Business
{
    public enum InputEnum
    {
        key_0,

        key_1,

        key_2,

        key_3,

        key_8,

        key_F6,
    }
}
