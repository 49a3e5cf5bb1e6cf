using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Menu.SeasonDetails;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// The stack of open menus: the last one is on screen, the ones below it are hidden.
    /// </summary>
    public class MenuManagerComponent : MonoBehaviour
    {
        private const float FadeSeconds = 0.3f;

        public static MenuManagerComponent Instance { get; private set; }

        public List<BaseMenuComponent> Menus { get; } = new List<BaseMenuComponent>();

        public BaseMenuComponent LastMenuComponent
        {
            get { return Menus.LastOrDefault(); }
        }

        /// <summary>
        /// True while the main menu is the only open menu.
        /// </summary>
        public bool IsCurrentMenuIsMainMenu
        {
            get { return Menus.Count == 1 && Menus[0].MenuType == MenuType.Main; }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Opens the menu on top of the others (the main menu closes them all first).
        /// </summary>
        public IEnumerator LoadMenu(Valvatro.Api.Common.Menu menu, MenuType menuType)
        {
            Open(menu, menuType);
            yield return null;
        }

        public IEnumerator ShowBonusMenu(Valvatro.Api.Common.Menu menu)
        {
            return LoadMenu(menu, MenuType.Bonus);
        }

        public void ShowMireVideoFolderMenu(Valvatro.Api.Common.Menu menu)
        {
            Open(menu, MenuType.MireVideo);
            FindObjectOfType<MireVideo.MireVideoComponent>()?.Join(LastMenuComponent);
        }

        /// <summary>
        /// Closes the menu on screen and shows the one below it again.
        /// </summary>
        public void CloseLastMenu()
        {
            BaseMenuComponent last = LastMenuComponent;
            if (last == null)
            {
                return;
            }
            Menus.Remove(last);
            last.gameObject.SetActive(false);
            Destroy(last.gameObject);
            FadeInLastMenu();
        }

        /// <summary>
        /// Back: closes the menu on screen unless it is the main menu.
        /// </summary>
        public void Back()
        {
            if (LastMenuComponent != null && LastMenuComponent.MenuType != MenuType.Main)
            {
                CloseLastMenu();
            }
        }

        /// <summary>
        /// Fades the menu on screen out; with close set, it is then closed, else it stays hidden
        /// until FadeInLastMenu or the closing of the menus above it.
        /// </summary>
        public IEnumerator FadeOutLastMenu(bool close)
        {
            BaseMenuComponent last = LastMenuComponent;
            if (last == null)
            {
                yield break;
            }
            CanvasGroup group = GetCanvasGroup(last);
            float start = Time.time;
            while (group != null && Time.time - start < FadeSeconds)
            {
                group.alpha = 1 - (Time.time - start) / FadeSeconds;
                yield return null;
            }
            if (last == null)
            {
                yield break;
            }
            if (close)
            {
                Menus.Remove(last);
                Destroy(last.gameObject);
            }
            else
            {
                if (group != null)
                {
                    group.alpha = 0;
                }
                last.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the menu on screen again and gives its selection back to the bar; the bonus
        /// category menu shows its counts again.
        /// </summary>
        public void FadeInLastMenu()
        {
            BaseMenuComponent last = LastMenuComponent;
            if (last == null)
            {
                return;
            }
            last.gameObject.SetActive(true);
            CanvasGroup group = GetCanvasGroup(last);
            if (group != null)
            {
                group.alpha = 1;
            }
            SetBarContext(last.SelectedButton);
            if (last.MenuModel != null && last.MenuModel.Code == MenuCode.BonusCategory)
            {
                FindObjectOfType<Youtube.SearchBonusComponent>()?.CategoryMenuGotFocusBack();
            }
        }

        /// <summary>
        /// Plays the episode (already selected by the season details menu) through the bar's play entry.
        /// </summary>
        public void LaunchNextEpisode(Valvatro.Api.Common.Button episode)
        {
            SeasonDetailsMenu seasonDetails = LastMenuComponent as SeasonDetailsMenu;
            if (seasonDetails != null && seasonDetails.SelectedButton != episode)
            {
                seasonDetails.Select(episode);
            }
            SetBarContext(episode);
            RootController.Instance.MenuBar.PlaySelected();
        }

        private void Open(Valvatro.Api.Common.Menu menu, MenuType menuType)
        {
            if (menuType == MenuType.Main)
            {
                foreach (BaseMenuComponent open in Menus)
                {
                    Destroy(open.gameObject);
                }
                Menus.Clear();
            }
            else if (LastMenuComponent != null)
            {
                LastMenuComponent.gameObject.SetActive(false);
            }

            // Under the application, below the views shown over the menus, with the canvas that the
            // screensaver hides.
            GameObject view = new GameObject("Menu " + menu.Code + " " + menu.Name);
            view.transform.SetParent(ValvatroController.Instance.transform, false);
            view.transform.SetSiblingIndex(ValvatroController.Instance.ForegroundSection.GetSiblingIndex());
            view.AddComponent<Canvas>();
            view.AddComponent<CanvasGroup>();
            BaseMenuComponent component;
            if (menu.Code == MenuCode.SeasonDetails)
            {
                component = view.AddComponent<SeasonDetailsMenu>();
            }
            else if (menuType == MenuType.Search)
            {
                component = view.AddComponent<SearchMenuComponent>();
            }
            else if (menuType == MenuType.Main || menuType == MenuType.Sub)
            {
                component = view.AddComponent<ScrollMenuComponent>();
            }
            else
            {
                component = view.AddComponent<BaseMenuComponent>();
            }
            component.MenuType = menuType;
            component.MenuModel = menu;
            component.SortMethod = component.CanOrderButtons ? BaseMenuComponent.SortMethods[0] : null;
            Menus.Add(component);
            SetBarContext(null);
        }

        private static CanvasGroup GetCanvasGroup(BaseMenuComponent menu)
        {
            return menu.GetComponent<CanvasGroup>();
        }

        private static void SetBarContext(Valvatro.Api.Common.Button selection)
        {
            if (RootController.Instance != null && RootController.Instance.MenuBar != null)
            {
                RootController.Instance.MenuBar.Context = new MenuBarContext { Source = selection };
            }
        }
    }
}
