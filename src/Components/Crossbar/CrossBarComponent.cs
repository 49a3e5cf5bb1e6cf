/*
 * Builds the contextual bar's entries from a fixed table of option objects. On each Refresh it
 * destroys the previous entries, asks every option for a MenuBarItem in the current context, and
 * creates a UI entry for each visible one. The option table is static and shared by every bar; the
 * entries and ShownItems belong to the instance and are rebuilt together, so ShownItems[i] names
 * the i-th entry created. A toggle's first state is set without notification, so building the bar
 * never fires an option's change handler.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Business.MenuBarOptions;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Crossbar
{
    /// <summary>
    /// The contextual bar ("ContextualViews/Crossbar/CrossBar"): for the current context, one
    /// button or toggle with its translated label per entry whose rule holds, named after the entry.
    /// </summary>
    public class CrossBarComponent : AbstractContextualBarComponent
    {
        /// <summary>
        /// The entries of the bar, one per option class, in the order they are shown.
        /// </summary>
        private static readonly Dictionary<MenuBarItemsEnum, IMenuBarOption> Options = new Dictionary<MenuBarItemsEnum, IMenuBarOption>
        {
            { MenuBarItemsEnum.PlayMedia, new PlayMediaOption() },
            { MenuBarItemsEnum.PlayGroup, new PlayGroupOption() },
            { MenuBarItemsEnum.PlayFavouriteScene, new PlayFavouriteSceneOption() },
            { MenuBarItemsEnum.TogglePlayGroupLoop, new TogglePlayGroupLoopOption() },
            { MenuBarItemsEnum.TogglePlayGroupRandom, new TogglePlayGroupRandomOption() },
            { MenuBarItemsEnum.RenameFavouriteScene, new RenameFavouriteSceneOption() },
            { MenuBarItemsEnum.SeenButton, new SeenButtonOption() },
            { MenuBarItemsEnum.OngoingButton, new OngoingButtonOption() },
            { MenuBarItemsEnum.MultipleSetStateAsSeenOperation, new MultipleSetStateAsSeenOperationOption() },
            { MenuBarItemsEnum.MultipleSetStateAsUnseenOperation, new MultipleSetStateAsUnseenOperationOption() },
            { MenuBarItemsEnum.MultipleRemoveFromGroup, new MultipleRemoveFromGroupOption() },
            { MenuBarItemsEnum.SeenFilter, new SeenFilterOption() },
            { MenuBarItemsEnum.OngoingFilter, new OngoingFilterOption() },
            { MenuBarItemsEnum.Sort, new SortOption() },
            { MenuBarItemsEnum.Search, new SearchOption() },
            { MenuBarItemsEnum.ShowYoutubeBonus, new ShowYoutubeBonusOption() },
            { MenuBarItemsEnum.Rescrap, new RescrapOption() },
            { MenuBarItemsEnum.RescrapToEmpty, new RescrapToEmptyOption() },
            { MenuBarItemsEnum.SetPicture, new SetPictureOption() },
            { MenuBarItemsEnum.SetPictureFromSaga, new SetPictureFromSagaOption() },
            { MenuBarItemsEnum.SetThisAsGroupPicture, new SetThisAsGroupPictureOption() },
            { MenuBarItemsEnum.ResetCategories, new ResetCategoriesOption() },
            { MenuBarItemsEnum.ResetModules, new ResetModulesOption() },
            { MenuBarItemsEnum.SelectShowcasedModule, new SelectShowcasedModuleOption() },
            { MenuBarItemsEnum.ScrapErrors, new ScrapErrorsOption() },
            { MenuBarItemsEnum.ToggleAutoUseFourCC, new ToggleAutoUseFourCCOption() },
            { MenuBarItemsEnum.ToggleIsAnimatedBackgroundEnabled, new ToggleIsAnimatedBackgroundEnabledOption() },
            { MenuBarItemsEnum.SwitchCollection, new SwitchCollectionOption() },
            { MenuBarItemsEnum.ValvatroNasStats, new ValvatroNasStatsOption() },
            { MenuBarItemsEnum.OfflineBackup, new OfflineBackupOption() },
            { MenuBarItemsEnum.ShowSubscription, new ShowSubscriptionOption() },
            { MenuBarItemsEnum.NotificationsCenter, new NotificationsCenterOption() },
            { MenuBarItemsEnum.RestrictMode, new RestrictModeOption() },
            { MenuBarItemsEnum.OverscanConfigurator, new OverscanConfiguratorOption() },
            { MenuBarItemsEnum.RemoteHelper, new RemoteHelperOption() },
            { MenuBarItemsEnum.Settings, new SettingsOption() },
        };

        /// <summary>
        /// Created entry objects, owned by this instance and replaced wholesale by Refresh; kept in
        /// step with ShownItems.
        /// </summary>
        private readonly List<GameObject> _entries = new List<GameObject>();

        /// <summary>
        /// The entries shown, in their order on the bar.
        /// </summary>
        public List<MenuBarItemsEnum> ShownItems { get; } = new List<MenuBarItemsEnum>();

        /// <summary>
        /// As its prefab holds them: the canvas that the screensaver hides, and a view that back
        /// does not close: back with no view above the bar goes back from the menu on screen.
        /// </summary>
        void Awake()
        {
            gameObject.AddComponent<Canvas>();
            gameObject.AddComponent<CanvasGroup>();
            // Reuses a ViewComponent already on the object, or adds one.
            ViewComponent view = GetComponent<ViewComponent>() ?? gameObject.AddComponent<ViewComponent>();
            view.DestroyOnCancel = false;
            view.OnCancel.AddListener(() => MenuManagerComponent.Instance.Back());
        }

        public override void Refresh()
        {
            // Entries are deactivated before Destroy because Destroy only takes effect at the end
            // of the frame; until then the old entries would still show and take input next to the
            // new ones.
            foreach (GameObject entry in _entries)
            {
                entry.SetActive(false);
                Destroy(entry);
            }
            // Both lists are cleared together so they stay in step.
            _entries.Clear();
            ShownItems.Clear();

            // The context is read once, so every option sees the same value during this pass.
            MenuBarContextsEnum context = Context.ContextType;
            // Entries are created in the dictionary's enumeration order, which therefore becomes
            // their order on the bar.
            foreach (KeyValuePair<MenuBarItemsEnum, IMenuBarOption> option in Options)
            {
                MenuBarItem item;
                try
                {
                    // Both the item's creation and its visibility rule sit inside the try, so one
                    // failing option hides only its own entry.
                    item = option.Value.GetMenuBarItem(context, option.Key);
                    if (!item.IsVisible())
                    {
                        continue;
                    }
                }
                catch (Exception e)
                {
                    // A rule that cannot be evaluated yet (no menu open) hides its entry.
                    Debug.LogException(e);
                    continue;
                }
                // Only a visible item reaches here; CreateEntry is outside the try, so an
                // exception there ends the refresh with the entries built so far.
                _entries.Add(CreateEntry(option.Key, item));
                ShownItems.Add(option.Key);
            }
        }

        private GameObject CreateEntry(MenuBarItemsEnum key, MenuBarItem item)
        {
            // The object takes the enum value's name, e.g. MenuBarItemsEnum.Sort gives an object
            // named "Sort".
            GameObject entry = new GameObject(key.ToString());
            // Passing false keeps the new entry's local layout values instead of converting its
            // world position.
            entry.transform.SetParent(transform, false);
            if (item.ItemType == MenuBarItemTypes.Toggle)
            {
                Toggle toggle = entry.AddComponent<Toggle>();
                // A null IsOn rule counts as off; SetIsOnWithoutNotify keeps onValueChanged from
                // firing while the bar is built.
                toggle.SetIsOnWithoutNotify(item.IsOn != null && item.IsOn());
                // The lambda captures this item, so each toggle calls its own option's handler
                // with the new value.
                toggle.onValueChanged.AddListener(value => item.OnToggleValueChange(value));
            }
            else
            {
                // Any kind other than Toggle, including ScrapErrors, becomes a button.
                entry.AddComponent<Button>().onClick.AddListener(() => item.OnClick());
            }
            GameObject label = new GameObject("Label");
            label.transform.SetParent(entry.transform, false);
            // The label is translated once, at build time; a language change shows only after the
            // next Refresh.
            label.AddComponent<Text>().text = LocalizationComponent.TranslateText(item.Label);
            return entry;
        }
    }
}
