/*
 * Builds the advanced part of the settings screen as an ordered list of setting models (titles,
 * toggles, buttons, spacers), each wired to a callback that writes the chosen value into
 * ValvatroBusiness.Instance.Settings. Buttons that need input open popups in coroutines run on
 * ValvatroController.Instance: each popup is instantiated from a prefab, set up, and then awaited
 * until it closes. Choice callbacks pass the picked label to OnRefreshChoiceElement. The Blu-ray
 * menu entries appear only when the firmware bridge reports that menu available, and the boot
 * toggle goes through AndroidBridge instead of the settings object.
 */
using Valvatro.Api.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Components.Settings.Models;
using Assets.Scripts.Controllers.Applications;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Settings
{
    public class AdvancedSettingsSection : ISettingsSection
    {
        /// <summary>
        /// Handed to every language picker that the subtitle ordering popup opens; GetItems does
        /// not read it.
        /// </summary>
        public LanguageSelectAsset LanguageSelectAsset { get; set; }

        public AdvancedSettingsSection(Action<string> onRefreshChoiceElement, Action onRefreshSection) : base(onRefreshChoiceElement, onRefreshSection) { }

        /// <summary>
        /// Builds new models from the current settings on each call, so every toggle and label
        /// shows the values stored at that moment.
        /// </summary>
        public override List<SettingsModel> GetItems()
        {
            var firmwareBridge = new ValvatroPluginFirmwareBridge();
            // Checked once per build, so availability is evaluated again each time the items are
            // rebuilt.
            var hasBlurayMenu = firmwareBridge.IsPlayerBlurayMenuAvailable();

            return new List<SettingsModel>
            {
                new SettingsTitleModel("SettingsPopup.FilterOptions"),
                new SettingsToggleModel("SettingsPopup.SortBarVisibility", ValvatroBusiness.Instance.Settings.IsSortBarActivated, ToggleSortBarVisibility),
                new SettingsButtonModel("SettingsTabOptions.ArticleFilterButton",  () =>
                {
                    // The popup runs as a coroutine on the controller, so this callback returns
                    // right away.
                    ValvatroController.Instance.StartCoroutine(ShowEditExcludedArticleInMovieTitleCoroutine());
                }),
                new SettingsSpaceModel(),
                new SettingsTitleModel("SettingsPopup.PlaybackOptions"),
                new SettingsToggleModel("SettingsTabOptions.NextEpisodeActive", ValvatroBusiness.Instance.Settings.NextEpisode, k =>
                {
                    ValvatroBusiness.Instance.Settings.NextEpisode = k;
                }),
                new SettingsTitleModel("SettingsTabOptions.NextEpisodeTime"),
                new SettingsButtonModel(ValvatroBusiness.Instance.Settings.TimeBetweenEpisodes.ToString(), ChooseTimeBetweenEpisodes),
                new SettingsSpaceModel(),
                new SettingsButtonModel("SettingsTabOptions.CollectionCsv", () =>
                {
                    ValvatroController.Instance.SendCollectionCsv();

                }),
                new SettingsSpaceModel(),

                new SettingsTitleModel("SettingsTabOptions.SubtitleManagement"),
                new SettingsButtonModel("SettingsTabOptions.OrderSubtitlesLanguages", () =>
                {
                    ValvatroController.Instance.StartCoroutine(ShowSubtitlesLanguageOrderingPopup());
                }),
                new SettingsToggleModel("SettingsTabOptions.AllowHearingImpairedSubtitles", ValvatroBusiness.Instance.Settings.ShowHearingImpairedSubtitles, k =>
                {
                    ValvatroBusiness.Instance.Settings.ShowHearingImpairedSubtitles = k;
                }),
                new SettingsToggleModel("SettingsTabOptions.AllowAiSubtitles", ValvatroBusiness.Instance.Settings.ShowAiSubtitles, k =>
                {
                    ValvatroBusiness.Instance.Settings.ShowAiSubtitles = k;
                }),

                hasBlurayMenu ? new SettingsSpaceModel() : null,
                hasBlurayMenu ? new SettingsTitleModel("SettingTabOptions.BluRayMenu") : null,
                hasBlurayMenu ? new SettingsButtonModel(GetLabelFromKey(ValvatroBusiness.Instance.Settings.BluRayMenuLaunchBehaviour, GetAvailableBehaviorsForBlurayMenu()), ChooseBehaviorsForBlurayMenu) : null,

                new SettingsSpaceModel(),
                new SettingsTitleModel("SettingsTabOptions.BootValvatroOnStartup"),

                new SettingsToggleModel("SettingsTabOptions.StartValvatroOnBoot", GetStartValvatroOnStartupValue(), SetStartValvatroOnStartupValue)

            }.Where(k => k != null).ToList();
        }

        /// <summary>
        /// Stores the flag, then asks each ScrollMenuComponent among the open menus to refresh its
        /// sort bar so the change shows at once; menus of other types are skipped.
        /// </summary>
        private void ToggleSortBarVisibility(bool value)
        {
            ValvatroBusiness.Instance.Settings.IsSortBarActivated = value;

            foreach(var menu in MenuManagerComponent.Instance.Menus)
            {
                if (menu is ScrollMenuComponent)
                    menu.AskToRefreshSortBar();
            }
        }

        private void SetStartValvatroOnStartupValue(bool value)
        {
            // A new bridge is created on each call; the boot flag is kept by the platform, not in
            // Settings.
            var plugin = new AndroidBridge();
            plugin.SetStartUpOnBoot(value);
        }

        private bool GetStartValvatroOnStartupValue()
        {
            var plugin = new AndroidBridge();
            return plugin.GetStartUpOnBoot();
        }

        /// <summary>
        /// Opens a single text field prefilled with the current article filters, saves the edited
        /// text when the popup confirms, and waits for it to close.
        /// </summary>
        private IEnumerator ShowEditExcludedArticleInMovieTitleCoroutine()
        {
            SimpleNamer simpleNamerPopupComponent = null;

            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<SimpleNamer>(@"ContextualViews/PopupWindows/PopupInputFieldSingle", result =>
            {
                simpleNamerPopupComponent = result;
            });

            // If instantiation gave no component there is nothing to set up, so the coroutine
            // ends.
            if (simpleNamerPopupComponent == null)
                yield break;

            simpleNamerPopupComponent.Init("SettingsTabScrapers.ExcludedArticleInMovieTitle", "", ValvatroBusiness.Instance.Settings.ArticlesFilters, new UnityEngine.Events.UnityAction(() =>
            {
                SetExcludedArticleInMovieTitle(simpleNamerPopupComponent.Input.text);
            }));
            yield return simpleNamerPopupComponent.WaitForClose();
        }

        /// <summary>
        /// Trailing newlines are stripped, so "le,la\n\n" is stored as "le,la", then settings are
        /// saved and the save callback starts a media refresh, so the refresh follows the save.
        /// </summary>
        private void SetExcludedArticleInMovieTitle(string value)
        {
            ValvatroBusiness.Instance.Settings.ArticlesFilters = value.TrimEnd('\n');

            ValvatroController.Instance.StartCoroutine(ValvatroClient.SaveSettings(
                k => ValvatroController.Instance.StartTask(TaskType.RefreshMedias)));
        }

        /// <summary>
        /// Shows the available values for the time between episodes and stores the chosen one.
        /// </summary>
        public void ChooseTimeBetweenEpisodes()
        {
            var availableTimeBetweenEpisode = GetAvailableTimeBetweenEpisodes();
            ValvatroController.Instance.StartCoroutine(ShowOptionChoicesCoroutine("SettingsTabOptions.NextEpisodeTime",
                availableTimeBetweenEpisode.ToList(), k =>
                {
                    // int.Parse cannot fail here because the only choices offered are the numeric
                    // strings from GetAvailableTimeBetweenEpisodes.
                    ValvatroBusiness.Instance.Settings.TimeBetweenEpisodes = int.Parse(k);
                    OnRefreshChoiceElement(k);
                }));
        }

        public string[] GetAvailableTimeBetweenEpisodes()
        {
            // Returned as strings because the choice popup shows and returns strings.
            return new string[] {"5", "10", "15", "20"};
        }

        private void ChooseBehaviorsForBlurayMenu()
        {
            var availableBehaviors = GetAvailableBehaviorsForBlurayMenu();
            ValvatroController.Instance.StartCoroutine(ShowOptionChoicesCoroutine("SettingTabOptions.BluRayMenu", availableBehaviors.Values.ToList(), (k) =>
            {
                // Maps the picked label back to its key, so choosing the translated label for Ask
                // stores "Ask"; the label always comes from the dictionary values, so First finds
                // a match, and if two labels translated alike the first key would win.
                ValvatroBusiness.Instance.Settings.BluRayMenuLaunchBehaviour = availableBehaviors.Where(v => v.Value == k).First().Key;

                OnRefreshChoiceElement(k);
            }));
        }

        public static Dictionary<string, string> GetAvailableBehaviorsForBlurayMenu()
        {
            var behaviors = new Dictionary<string, string>();

            // Keys are enum names, which is what the setting stores; values are translated labels,
            // added in the order Always, Ask, Never.
            behaviors.Add(BluRayLaunchMenuBehaviourEnum.Always.ToString(), LocalizationComponent.TranslateText("BluRayLaunchMenuBehaviourEnum.Always"));
            behaviors.Add(BluRayLaunchMenuBehaviourEnum.Ask.ToString(), LocalizationComponent.TranslateText("BluRayLaunchMenuBehaviourEnum.Ask"));
            behaviors.Add(BluRayLaunchMenuBehaviourEnum.Never.ToString(), LocalizationComponent.TranslateText("BluRayLaunchMenuBehaviourEnum.Never"));

            return behaviors;
        }

        private IEnumerator ShowSubtitlesLanguageOrderingPopup()
        {
            // Reads the stored order as a comma-separated list of language codes.
            var value = ValvatroBusiness.Instance.Settings.SubtitlesLanguageOrder;
            // With no stored order the popup opens empty, for languages to be added.
            if (string.IsNullOrWhiteSpace(value))
            {
                value = string.Empty;
            }
            // Empty pieces are dropped, so "EN,FR,,DE" gives three entries and an empty string
            // gives none.
            var values = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);


            EditableChoicesComponent popup = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<EditableChoicesComponent>(@"ContextualViews/EditMedia/EditableChoicesWindow", k =>
            {
                popup = k;
            });
            // No popup component means nothing to edit, so the coroutine stops.
            if (popup == null) yield break;

            popup.Prepare("SettingsTabOption.ChangeSubtitlesOrder", values, true);

            // Adding a choice opens a language picker that hides the languages already in the
            // list; the list is read at click time, so it includes earlier edits.
            popup.SetClickNewEditableChoice(() => ValvatroController.Instance.StartCoroutine(ShowLanguagePicker(popup.GetChoicesAsDataEntries(), k =>
            {
                popup.AddNewEditableChoice(k);
            })));

            // Editing a choice opens the same picker and replaces that entry with the picked
            // language.
            popup.SetClickEditChoice((model) =>
            {
                ValvatroController.Instance.StartCoroutine(ShowLanguagePicker(popup.GetChoicesAsDataEntries(), (k) =>
                {
                    popup.UpdateEditableChoice(model, k);
                }));
            });

            // An empty or null result falls back to the interface language, or Language if that is
            // null, as an upper-case two-letter code, so "fr" becomes "FR"; otherwise entries are
            // joined, so ["EN","FR"] becomes "EN,FR".
            popup.OnClose += (k) =>
            {
                if (k == null || k.Length == 0)
                {
                    ValvatroBusiness.Instance.Settings.SubtitlesLanguageOrder = CultureInfo.CreateSpecificCulture(
                        ValvatroBusiness.Instance.Settings.InterfaceLanguage ?? ValvatroBusiness.Instance.Settings.Language).TwoLetterISOLanguageName.ToUpperInvariant();
                    return;
                }
                ValvatroBusiness.Instance.Settings.SubtitlesLanguageOrder = string.Join(",", k);
            };
            yield return popup.WaitForClose();
        }

        /// <summary>
        /// Opens a language picker that hides languagesToHide, subscribes onResult to its selection
        /// event, and waits until it closes.
        /// </summary>
        private IEnumerator ShowLanguagePicker(string[] languagesToHide, Action<string> onResult)
        {
            LanguageSelectComponent languageSelectComponent = null;
            yield return Prefabs.Instance.InstanciatePopupComponentWithGrid<LanguageSelectComponent>("ContextualViews/EditMedia/OutlinedLanguageSelectPopup", result =>
            {
                languageSelectComponent = result;
            });
            languageSelectComponent.SetLanguageAsset(LanguageSelectAsset);
            languageSelectComponent.SetTitle(LocalizationComponent.TranslateText("SettingsTabOption.Subtitles"));
            languageSelectComponent.Prepare(languagesToHide);
            languageSelectComponent.OnLanguageSelected += onResult;

            yield return languageSelectComponent.WaitForClose();
        }
    }
}
