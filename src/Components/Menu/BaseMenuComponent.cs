using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.Synopsis;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.UI;
using ApiButton = Valvatro.Api.Common.Button;
using ButtonType = Valvatro.Api.Common.ButtonType;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// A menu on screen: one UI Button with a Text per button of its model, in the order of its sort
    /// method, filtered by the bar's seen and ongoing toggles, then one per favourite scene of its
    /// media. The focus on a button sets the bar's context; a click on a button that opens a menu
    /// loads it from the media server.
    /// </summary>
    public class BaseMenuComponent : MonoBehaviour
    {
        /// <summary>
        /// The sort methods a menu that can order its buttons offers; "Default" keeps the server's order.
        /// </summary>
        public static readonly string[] SortMethods = { "Default", "Name", "ReleaseDate", "Rating" };

        private readonly Dictionary<Guid, GameObject> _buttonViews = new Dictionary<Guid, GameObject>();
        private string _sortMethod;

        public Valvatro.Api.Common.Menu MenuModel { get; set; }

        public MenuType MenuType { get; set; }

        public virtual bool CanOrderButtons
        {
            get { return false; }
        }

        public virtual bool CanFilterButtons
        {
            get { return false; }
        }

        public string SortMethod
        {
            get { return _sortMethod; }
            set
            {
                _sortMethod = value;
                RefreshButtons();
            }
        }

        public ApiButton SelectedButton { get; private set; }

        /// <summary>
        /// The buttons marked for a multiple operation of the bar.
        /// </summary>
        public List<ApiButton> MultiSelection { get; } = new List<ApiButton>();

        /// <summary>
        /// When set, a click on a button is handed to it instead of opening the button's menu
        /// (bonus and test-pattern menus).
        /// </summary>
        public Action<ApiButton> OnButtonClick { get; set; }

        /// <summary>
        /// The buttons shown, in their order on screen.
        /// </summary>
        public IEnumerable<ApiButton> VisibleButtons
        {
            get
            {
                IEnumerable<ApiButton> buttons = MenuModel == null || MenuModel.Buttons == null ? new ApiButton[0] : MenuModel.Buttons;
                AbstractContextualBarComponent bar = RootController.Instance == null ? null : RootController.Instance.MenuBar;
                if (CanFilterButtons && bar != null && (bar.IsSeenOn() || bar.IsOnGoingOn()))
                {
                    buttons = buttons.Where(b => (bar.IsSeenOn() && b.SeenState == Valvatro.Api.Common.SeenState.Seen) ||
                                                 (bar.IsOnGoingOn() && b.SeenState == Valvatro.Api.Common.SeenState.InProgress));
                }
                switch (CanOrderButtons ? SortMethod : null)
                {
                    case "Name":
                        return buttons.OrderBy(b => b.Text, StringComparer.CurrentCultureIgnoreCase);
                    case "ReleaseDate":
                        return buttons.OrderBy(b => b.ReleaseDate ?? long.MaxValue);
                    case "Rating":
                        return buttons.OrderByDescending(b => b.Rating100);
                    default:
                        return buttons;
                }
            }
        }

        /// <summary>
        /// Builds the menu's buttons again (after a change of sort method, filter or model).
        /// </summary>
        public void RefreshButtons()
        {
            foreach (GameObject view in _buttonViews.Values)
            {
                view.SetActive(false);
                Destroy(view);
            }
            _buttonViews.Clear();
            foreach (ApiButton button in VisibleButtons.Concat(MenuModel == null || MenuModel.FavouriteScenes == null ? new ApiButton[0] : MenuModel.FavouriteScenes))
            {
                _buttonViews[button.Id] = CreateButtonView(button);
            }
            AskToRefreshSortBar();
        }

        /// <summary>
        /// Shows again the given button, whose model has changed (text, seen state).
        /// </summary>
        public IEnumerator AskToRefreshButtonCoroutine(ApiButton button)
        {
            if (MenuModel != null && MenuModel.Buttons != null)
            {
                for (int i = 0; i < MenuModel.Buttons.Length; i++)
                {
                    if (MenuModel.Buttons[i].Id == button.Id)
                    {
                        MenuModel.Buttons[i] = button;
                    }
                }
            }
            GameObject view;
            bool visible = VisibleButtons.Any(b => b.Id == button.Id);
            if (_buttonViews.TryGetValue(button.Id, out view) && visible)
            {
                view.GetComponentInChildren<Text>().text = button.Text;
            }
            else if (_buttonViews.ContainsKey(button.Id) || visible)
            {
                // Its place in the order or its filter changed.
                RefreshButtons();
            }
            yield break;
        }

        /// <summary>
        /// Shows or hides the menu's sort bar; only a menu that orders its buttons has one.
        /// </summary>
        public virtual void AskToRefreshSortBar()
        {
        }

        /// <summary>
        /// Makes the button the selection of the menu and the context of the bar.
        /// </summary>
        public void Select(ApiButton button)
        {
            SelectedButton = button;
            if (RootController.Instance != null && RootController.Instance.MenuBar != null)
            {
                RootController.Instance.MenuBar.Context = new MenuBarContext { Source = button };
            }
        }

        /// <summary>
        /// A click selects the button, then hands it to OnButtonClick or opens its menu, or the
        /// synopsis of its media.
        /// </summary>
        public void Click(ApiButton button)
        {
            Select(button);
            if (OnButtonClick != null)
            {
                OnButtonClick(button);
            }
            else if (button.MenuId != Guid.Empty)
            {
                StartCoroutine(OpenSubMenuCoroutine(button.MenuId));
            }
            else if (button.Type == ButtonType.Movie || button.Type == ButtonType.TvShowEpisode || button.Type == ButtonType.Custom)
            {
                StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SynopsisComponent>("ContextualViews/Synopsis/Synopsis", ValvatroController.Instance.ForegroundSection, synopsis => synopsis.Show(button)));
            }
        }

        private IEnumerator OpenSubMenuCoroutine(Guid menuId)
        {
            Valvatro.Api.Common.Menu menu = null;
            yield return ValvatroClient.GetMenu(menuId, m => menu = m);
            if (menu == null)
            {
                NotificatorComponent.Instance.Show(LocalizationComponent.TranslateText("Menus.LoadError"), NotificationType.Error);
                yield break;
            }
            if (menu.Code == Valvatro.Api.Common.MenuCode.MireVideo)
            {
                FindObjectOfType<MireVideo.MireVideoComponent>().Init();
                yield break;
            }
            yield return MenuManagerComponent.Instance.LoadMenu(menu, MenuType.Sub);
        }

        private GameObject CreateButtonView(ApiButton button)
        {
            GameObject view = new GameObject(button.Text);
            view.transform.SetParent(transform, false);
            Button uiButton = view.AddComponent<Button>();
            uiButton.onClick.AddListener(() => Click(button));
            view.AddComponent<MenuButtonComponent>().OnSelected = () => Select(button);
            GameObject label = new GameObject("Text");
            label.transform.SetParent(view.transform, false);
            label.AddComponent<Text>().text = button.Text;
            return view;
        }
    }
}
