using Assets.Scripts.Components.Menu;
using UnityEngine;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The modules of the main menu's showcase.
    /// </summary>
    public class ModulesComponent : MonoBehaviour
    {
        public static ModulesComponent Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// True while the menu on screen is the menu of the modules.
        /// </summary>
        public bool IsCurrentlyFocused()
        {
            var menu = MenuManagerComponent.Instance == null ? null : MenuManagerComponent.Instance.LastMenuComponent;
            return menu != null && menu.MenuModel != null && menu.MenuModel.Name == MenuName.ModuleMenu;
        }
    }
}
