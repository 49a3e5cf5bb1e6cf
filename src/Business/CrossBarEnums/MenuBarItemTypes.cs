/*
 * Kinds of bar entry; CreateEntry builds a toggle for Toggle and a button for every other kind.
 */
namespace Assets.Scripts.Business.CrossBarEnums
{
    public enum MenuBarItemTypes
    {
        Button,

        ScrapErrors,

        Toggle,
    }
}
