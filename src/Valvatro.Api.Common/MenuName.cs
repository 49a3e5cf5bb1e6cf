namespace Valvatro.Api.Common
{
    public enum MenuName
    {
        HierarchyMenu,

        ModuleMenu,

        SeenButtons,

        SeenButtonsGroup,

        SeenButtonsInGroupButton,

        SubNavigation,
    }
}
