/*
 * Menu names; Standard comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum MenuName
    {
        Standard,

        HierarchyMenu,

        ModuleMenu,

        SeenButtons,

        SeenButtonsGroup,

        SeenButtonsInGroupButton,

        SubNavigation,
    }
}
