using System;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Models.MenuBar;

namespace Assets.Scripts.Business.MenuBarOptions
{
    public interface IMenuBarOption
    {
        public MenuBarItem GetMenuBarItem(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            throw new NotImplementedException();
        }

        public Func<bool> IsVisible(MenuBarContextsEnum context, MenuBarItemsEnum type)
        {
            throw new NotImplementedException();
        }
    }
}
