using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    /// <summary>
    /// An entry of the contextual bar: the item it shows and the rule that makes it visible.
    /// </summary>
    public interface IMenuBarOption
    {
        MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type);

        Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type);
    }
}
