/*
 * One menu bar entry. Visibility and on-state are functions that are evaluated when called, and
 * clicks and toggle changes are delegates.
 */
using System;
using Assets.Scripts.Business.CrossBarEnums;

namespace Assets.Scripts.Models.MenuBar
{
    public class MenuBarItem
    {
        public Func<bool> IsOn { get; set; }

        public Func<bool> IsVisible { get; set; }

        public MenuBarItemTypes ItemType { get; set; }

        public string Label { get; set; }

        public string LogoResources { get; set; }

        public Action OnClick { get; set; }

        public Action<bool> OnToggleValueChange { get; set; }
    }
}
