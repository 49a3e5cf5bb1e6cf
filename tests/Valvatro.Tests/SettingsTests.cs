/*
 * Exercises the settings UI end to end by building a fresh test world, opening popups through
 * buttons and advancing engine frames so the UI settles. It checks that settings rows, element
 * components and outlined widgets update business settings and visuals. Most tests call Start
 * first. Popup and Click each run one frame so that newly opened windows exist before they are
 * looked up. The two export and save tests point the configuration port at a loopback server
 * backed by a media server that reads library.json, then poll until the asynchronous result shows
 * up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Crossbar;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.Settings;
using Assets.Scripts.Components.Settings.Models;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Valvatro.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Resets the world before loading language resources and fixing the culture to en-US, so
        /// localized captions such as "Filters" or "Validate" match the assertions. The controller
        /// singleton is installed through reflection on its static Instance property.
        /// </summary>
        private static void Start()
        {
            TestWorld.Reset();
            LanguageLoader.LoadRessource();
            LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            typeof(ValvatroController).GetProperty("Instance").SetValue(null, new GameObject("Valvatro").AddComponent<ValvatroController>());
        }

        private static Transform Popup(string name)
        {
            // Running a frame first lets a popup opened by the previous call be instantiated.
            // LastOrDefault picks the newest active popup with that name when several share it,
            // and yields null when none exists.
            EngineHost.RunFrame(0.1f);
            return Prefabs.Instance.PopupGrid.Cast<Transform>().LastOrDefault(k => k.name == name && k.gameObject.activeInHierarchy);
        }

        private static void Click(Transform parent, string text)
        {
            // A button matches either by its GameObject name or by the caption of its child Text.
            // First throws when nothing matches, which fails the test at the missing button.
            parent.GetComponentsInChildren<Button>().First(k => k.name == text || k.GetComponentInChildren<Text>()?.text == text).onClick.Invoke();
            EngineHost.RunFrame(0.1f);
        }

        /// <summary>
        /// Encodes each row model as one token: a title with key X becomes "T:X", a toggle
        /// "G:label", a button "B:label", and any other model "S". A whole section can then be
        /// compared as a single string.
        /// </summary>
        private static string Describe(SettingsModel model) => model is SettingsTitleModel title ? "T:" + title.TitleKey
            : model is SettingsToggleModel toggle ? "G:" + toggle.LabelKey : model is SettingsButtonModel button ? "B:" + button.LabelKey : "S";

        [Fact]
        public void AdvancedSectionRowsDoTheirJobs()
        {
            Start();
            var settings = ValvatroBusiness.Instance.Settings;
            // With this value the Blu-ray row shows as "B:Never" in the expected layout below.
            settings.BluRayMenuLaunchBehaviour = "Never";
            // Makes the last toggle (start on boot) start out on, as checked after the menus are
            // registered.
            TestWorld.Device.StartUpOnBoot = true;
            var labels = new List<string>();
            // labels.Add is the callback that later receives the label chosen in the Blu-ray
            // popup.
            var items = new AdvancedSettingsSection(labels.Add, null).GetItems();
            // "B:0" is the time-between-episodes button, which uses the current value as its
            // label.
            Assert.Equal("T:SettingsPopup.FilterOptions G:SettingsPopup.SortBarVisibility B:SettingsTabOptions.ArticleFilterButton S T:SettingsPopup.PlaybackOptions G:SettingsTabOptions.NextEpisodeActive T:SettingsTabOptions.NextEpisodeTime B:0 S B:SettingsTabOptions.CollectionCsv"
                + " S T:SettingsTabOptions.SubtitleManagement B:SettingsTabOptions.OrderSubtitlesLanguages G:SettingsTabOptions.AllowHearingImpairedSubtitles G:SettingsTabOptions.AllowAiSubtitles S T:SettingTabOptions.BluRayMenu B:Never S T:SettingsTabOptions.BootValvatroOnStartup G:SettingsTabOptions.StartValvatroOnBoot",
                string.Join(" ", items.Select(Describe)));
            // A scroll menu and a plain menu are registered so the sort-bar toggle can be
            // observed: only the scroll menu gains a SortBar child.
            var scrollMenu = Widget<ScrollMenuComponent>();
            var plainMenu = Widget<BaseMenuComponent>();
            Widget<MenuManagerComponent>().Menus.AddRange(new BaseMenuComponent[] { scrollMenu, plainMenu });
            var toggles = items.OfType<SettingsToggleModel>().ToList();
            Assert.True(toggles.Last().Value);
            foreach (var toggle in toggles)
            {
                // Every toggle is set to true except the boot toggle, which is set to false. The
                // asserts below then show that each toggle writes its own setting.
                toggle.OnValueChanged(toggle != toggles.Last());
            }
            Assert.True(settings.IsSortBarActivated && settings.NextEpisode && settings.ShowHearingImpairedSubtitles && settings.ShowAiSubtitles);
            Assert.False(TestWorld.Device.StartUpOnBoot);
            Assert.True(scrollMenu.transform.Find("SortBar").gameObject.activeSelf);
            Assert.Equal(0, plainMenu.transform.childCount);
            var buttons = items.OfType<SettingsButtonModel>().ToList();
            // The last button is the Blu-ray launch behaviour. Picking "Ask" both stores the
            // setting and reports the label through the callback.
            buttons.Last().OnClick();
            Click(Popup("Popup"), "Ask");
            Assert.Equal("Ask", settings.BluRayMenuLaunchBehaviour);
            Assert.Equal(new[] { "Ask" }, labels);
            buttons[0].OnClick();
            var namer = Popup("ContextualViews/PopupWindows/PopupInputFieldSingle");
            // The trailing blank lines are dropped: "le\nla\n\n" is stored as "le\nla".
            namer.GetComponentInChildren<InputField>().text = "le\nla\n\n";
            namer.GetComponentsInChildren<Button>().First().onClick.Invoke();
            Assert.Equal("le\nla", settings.ArticlesFilters);
            settings.SubtitlesLanguageOrder = "EN,FR";
            settings.InterfaceLanguage = "fr-FR";
            // buttons[3] edits the subtitle language order, starting from EN,FR.
            buttons[3].OnClick();
            var choices = Popup("ContextualViews/EditMedia/EditableChoicesWindow");
            var rows = choices.Find("Choices");
            // Up on the second row moves FR above EN, giving FR,EN.
            Click(rows.GetChild(1), "Up");
            Click(choices, "New");
            var languages = Popup("ContextualViews/EditMedia/OutlinedLanguageSelectPopup");
            // Languages already in the list are not offered in the picker.
            Assert.True(languages.Find("EN") == null && languages.Find("FR") == null);
            // Adds DE at the end, giving FR,EN,DE.
            Click(languages, "DE");
            // Clicking row 1, which is now EN, opens the picker again to replace that entry.
            // Choosing ES gives FR,ES,DE.
            rows.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Click(Popup("ContextualViews/EditMedia/OutlinedLanguageSelectPopup"), "ES");
            Click(choices, "Validate");
            Assert.Equal("FR,ES,DE", settings.SubtitlesLanguageOrder);
            buttons[3].OnClick();
            choices = Popup("ContextualViews/EditMedia/EditableChoicesWindow");
            // The rows are copied with ToList because each Remove changes the child collection
            // while it is being walked.
            foreach (Transform row in choices.Find("Choices").Cast<Transform>().ToList())
            {
                Click(row, "Remove");
            }
            Click(choices, "Validate");
            // After every row is removed, the stored order ends as "FR" rather than empty.
            Assert.Equal("FR", settings.SubtitlesLanguageOrder);
            using var server = new Servers.LoopbackServer();
            var library = Path.Combine(BusinessPath.ValvatroPersistentDataPath, "library.json");
            // Writes a library holding one medium titled "Heat", which the media server serves to
            // the export.
            File.WriteAllText(library, "{\"Media\":[{\"Id\":\"" + Guid.NewGuid() + "\",\"Path\":\"a.mkv\",\"Titles\":{\"en-US\":\"Heat\"}}]}");
            new Servers.MediaServer(library).Register(server);
            ValvatroBusiness.Instance.Configuration.Port = server.Port;
            // buttons[2] starts the collection CSV export, which finishes asynchronously.
            buttons[2].OnClick();
            var csv = Path.Combine(BusinessPath.ValvatroPersistentDataPath, "Collection.csv");
            // Polls up to 500 times, one frame plus 10 ms each, so the export gets at least five
            // seconds to write the file.
            for (var i = 0; i < 500 && !File.Exists(csv); i++)
            {
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(10);
            }
            // The semicolon-delimited field shows that the title reached the CSV.
            Assert.Contains(";Heat;", File.ReadAllText(csv));
        }

        [Fact]
        public void SettingsPopupFromTheBarShowsWorkingRows()
        {
            Start();
            var settings = ValvatroBusiness.Instance.Settings;
            TestWorld.Device.BlurayMenu = false;
            // Makes the next-episode toggle at row 5 start out on.
            settings.NextEpisode = true;
            Widget<CrossBarComponent>().ShowSettings();
            var rows = Popup("ContextualViews/Settings/SettingsPopup").Find("Rows").Cast<Transform>().ToList();
            // Row prefabs follow the model kinds: title becomes Header, toggle becomes Toggle,
            // button becomes Button, and the "S" spacer becomes Gap. The first eight names match
            // the first eight tokens of the advanced section.
            Assert.Equal("Header Toggle Button Gap Header Toggle Header Button", string.Join(" ", rows.Take(8).Select(k => k.name)));
            Assert.Equal(18, rows.Count);
            Assert.Equal("Filters", rows[0].GetComponent<HeaderComponent>().Caption.text);
            var toggle = rows[5].GetComponent<ToggleComponent>().Toggle;
            Assert.True(toggle.isOn);
            // Setting isOn writes the setting at once, with no confirm step.
            toggle.isOn = false;
            Assert.False(settings.NextEpisode);
            var timeButton = rows[7].GetComponent<ButtonElementComponent>();
            Assert.Equal("0", timeButton.Caption.text);
            timeButton.Button.onClick.Invoke();
            var picker = Popup("Popup");
            // The picker offers 5, 10, 15 and 20. Choosing one updates both the setting and the
            // button caption.
            Assert.Equal("5 10 15 20", string.Join(" ", picker.GetComponentsInChildren<Button>().Select(k => k.GetComponentInChildren<Text>().text)));
            Click(picker, "20");
            Assert.Equal(20, settings.TimeBetweenEpisodes);
            Assert.Equal("20", timeButton.Caption.text);
            using var server = new Servers.LoopbackServer();
            var library = Path.Combine(BusinessPath.ValvatroPersistentDataPath, "library.json");
            File.WriteAllText(library, "{}");
            var media = new Servers.MediaServer(library);
            media.Register(server);
            ValvatroBusiness.Instance.Configuration.Port = server.Port;
            // Closing the popup sends the settings to the server. The loop waits until the media
            // server has received them.
            Click(Popup("ContextualViews/Settings/SettingsPopup"), "Close");
            for (var i = 0; i < 500 && media.Settings == null; i++)
            {
                EngineHost.RunFrame(0.1f);
                System.Threading.Thread.Sleep(10);
            }
            Assert.Contains("\"TimeBetweenEpisodes\":20", media.Settings);
            // After the business is reset, the value 20 still reads back, so the setting outlived
            // the reset.
            ValvatroBusiness.Reset();
            Assert.Equal(20, ValvatroBusiness.Instance.Settings.TimeBetweenEpisodes);
        }

        /// <summary>
        /// The GameObject stays inactive while fields are injected, so Unity defers the component's
        /// Awake and OnEnable until activation, when the injected fields are already set.
        /// </summary>
        private static T Build<T>(params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                Set(component, field, value);
            }
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Finds public or non-public instance fields only. An unknown field name makes GetField
        /// return null, and SetValue on null then throws.
        /// </summary>
        private static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        /// <summary>
        /// The GameObject is active, so Awake runs inside AddComponent.
        /// </summary>
        private static T Widget<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>
        /// Keeps only the part after the last '/' of the sprite name, and yields null when no
        /// sprite is set.
        /// </summary>
        private static string SpriteName(Image image) => image.sprite?.name.Split('/').Last();

        [Fact]
        public void ElementComponentsBindTheirUiElement()
        {
            Start();
            var culture = CultureInfo.CurrentCulture;
            // Uses the invariant culture so that "1.00" formatting and "7.25" parsing do not
            // depend on the host culture. The old culture is put back at the end.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            int first = 0, second = 0;
            var button = Widget<ButtonElementComponent>();
            button.Button = button.gameObject.AddComponent<Button>();
            button.UiElement = new UiElement { OnClickAction = () => first++ };
            button.Init();
            button.UiElement = new UiElement { OnClickAction = () => second++ };
            // The second Init replaces the first listener: one click counts only in second, which
            // gives (0, 1).
            button.Init();
            button.Button.onClick.Invoke();
            Assert.Equal((0, 1), (first, second));
            var chosen = new List<string>();
            var dropdown = Widget<DropdownElementComponent>();
            (dropdown.Button, dropdown.Label, dropdown.Gap, dropdown.popup) = (dropdown.gameObject.AddComponent<Button>(), Widget<Text>(), new GameObject("Gap"), new Popup());
            // The label starts hidden. IsLabelBeforeButtonEnabled makes Init show it with the
            // localized popup title.
            dropdown.Label.gameObject.SetActive(false);
            dropdown.UiElement = new DropdownUiElement
            {
                PopupTitle = "SettingTabOptions.BluRayMenu", IsLabelBeforeButtonEnabled = true, DefaultSelectedKey = "b",
                DropdownValuesDictionary = new Dictionary<string, object> { ["a"] = "Always", ["b"] = "Never" }, OnValueChangedAction = chosen.Add
            };
            dropdown.Init();
            Assert.Equal((true, "Blu-ray menu at launch", "b"), (dropdown.Label.gameObject.activeSelf, dropdown.Label.text, dropdown.popup.SelectedKey));
            // Applying DefaultSelectedKey does not fire the callback.
            Assert.Empty(chosen);
            dropdown.Button.onClick.Invoke();
            Click(Popup("Popup"), "Always");
            // The callback receives the key "a", not the display value "Always".
            Assert.Equal(new[] { "a" }, chosen);
            float reported = -1;
            var slider = Widget<SliderComponent>();
            var input = Widget<InputField>();
            (slider.Slider, slider.MinValueCaption, slider.MaxValueCaption, slider.Inputfield) = (slider.gameObject.AddComponent<Slider>(), Widget<Text>(), Widget<Text>(), input);
            slider.UiElement = new SliderUiElement { MinValue = 1, MaxValue = 10, Value = 2.5f, OnValueChanged = v => reported = v };
            // Setting UiElement plus one frame initializes the slider without an explicit Init.
            // The initial 2.5 is already reported to the callback.
            EngineHost.RunFrame(0.1f);
            Assert.Equal(("1.00", "10.00", "2.50", 2.5f), (slider.MinValueCaption.text, slider.MaxValueCaption.text, input.text, reported));
            input.text = "";
            input.SimulateTyping("7.25\n");
            input.SimulateEndEdit();
            // Typed text is applied when editing ends: 7.25 moves the slider and is reported.
            Assert.Equal((7.25f, "7.25", 7.25f), (slider.Slider.value, input.text, reported));
            slider.Slider.value = 4;
            // Moving the slider rewrites the input with two decimals, so 4 becomes "4.00".
            Assert.Equal(("4.00", 4f), (input.text, reported));
            input.text = "abc";
            // Text that is not a number throws FormatException and the slider keeps 4.
            Assert.ThrowsAny<FormatException>(() => input.SimulateEndEdit());
            Assert.Equal(4f, slider.Slider.value);
            slider.UiElement = new SliderUiElement { MinValue = 1, MaxValue = 10, Value = 4, OnValueChanged = v => reported = v + 1 };
            slider.Init();
            // Re-Init reports the current value through the new callback, so 4 + 1 gives 5.
            Assert.Equal(("4.00", 5f), (input.text, reported));
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void OutlinedComponentsFollowTheirButton()
        {
            // No Start here: only a world reset plus an EventSystem, which Select needs.
            TestWorld.Reset();
            Widget<EventSystem>();
            var clicks = new List<int>();
            var text = Widget<Text>();
            text.gameObject.AddComponent<LocalizationComponent>();
            var outlined = Build<OutlinedButtonComponent>(("Button", Widget<CustomButton>()), ("ButtonText", text), ("ButtonImage", Widget<Image>()));
            // The key is localized to "Validate". The click callback receives 0.
            outlined.Init("EditableChoices.Validate", clicks.Add);
            Assert.Equal("Validate", text.text);
            outlined.Button.Select();
            Assert.Equal(("outline-button-selected", Color.white), (SpriteName(outlined.ButtonImage), text.color));
            outlined.Button.onClick.Invoke();
            Assert.Equal(("outline-button-clicked", Color.black), (SpriteName(outlined.ButtonImage), text.color));
            Assert.Equal(new[] { 0 }, clicks);
            var dropdown = Build<OutlinedDropdownButtonComponent>(("Button", Widget<CustomButton>()), ("ButtonImage", Widget<Image>()));
            EngineHost.RunFrame(0.1f);
            dropdown.Button.Select();
            // Selecting another button moves the earlier outlined button to its disabled sprite.
            Assert.Equal(("outline-button-disabled", "outline-dropdown-button-selected"), (SpriteName(outlined.ButtonImage), SpriteName(dropdown.ButtonImage)));
            var background = Widget<Image>();
            var logoButton = Widget<CustomButton>();
            var selected = Resources.Load<Sprite>("logo-selected");
            // A null unselected sprite leads the logo to disable its background when deselected,
            // as checked after the dropdown is selected again.
            Build<OutlinedSimpleLogoComponent>(("_background", background), ("_customButton", logoButton), ("_onSelectedSprite", selected), ("_onUnselectedSprite", null));
            logoButton.Select();
            Assert.Equal("outline-dropdown-button-unselected", SpriteName(dropdown.ButtonImage));
            Assert.True(background.enabled && background.sprite == selected);
            dropdown.Button.Select();
            Assert.False(background.enabled);
            var selector = Widget<Image>();
            var group = Widget<CanvasGroup>();
            var tabButton = Widget<CustomButton>();
            var tab = Build<OutlinedTabLogoComponent>(("_background", group.gameObject.AddComponent<Image>()), ("_selector", selector), ("_customButton", tabButton));
            tabButton.Select();
            Assert.True(selector.enabled);
            // The background Image shares a GameObject with the CanvasGroup, so turning it off
            // shows as alpha 0.
            tab.ChangeBackgroundStatus(false);
            Assert.Equal(0f, group.alpha);
            var optionImage = Widget<Image>();
            var optionButton = Widget<CustomButton>();
            Build<OutlinedEditMediaChoicePopupOptionComponent>(("Button", optionButton), ("ButtonImage", optionImage));
            optionButton.Select();
            // Selecting the option deselects the tab, which hides its selector.
            Assert.Equal((false, true), (selector.enabled, optionImage.enabled));
            var bannerSelector = Widget<Image>();
            var bannerButton = Widget<CustomButton>();
            var banner = Build<TopBannerButtonComponent>(("_selector", bannerSelector), ("_background", Widget<Image>()), ("_customButton", bannerButton));
            bool selectorShownFirst = false;
            // The callback records whether the selector was already enabled when OnSelected ran.
            banner.OnSelected = () => selectorShownFirst = bannerSelector.enabled;
            bannerSelector.enabled = false;
            bannerButton.Select();
            Assert.True(selectorShownFirst);
            Assert.False(optionImage.enabled);
            var root = new GameObject("Root");
            // The root stays inactive so RootController's Awake does not run before its key
            // listener and static Instance are injected.
            root.SetActive(false);
            var controller = root.AddComponent<RootController>();
            var listener = Widget<KeyListenerComponent>();
            Set(controller, "_keyListener", listener);
            var instance = typeof(RootController).GetProperty("Instance");
            instance.SetValue(null, controller);
            var fill = Widget<Image>();
            Build<OutlinedInputTimerComponent>(("_timer", fill));
            EngineHost.RunFrames(0.75f, 0.25f);
            Assert.InRange(listener.GetNormalizedTimer(), 0.2f, 0.3f);
            // The fill shows the time that is left, 1 minus the normalized timer, within 0.09.
            Assert.Equal(1 - listener.GetNormalizedTimer(), fill.fillAmount, 0.09f);
            EngineHost.RunFrames(3f, 0.25f);
            Assert.Equal(0f, fill.fillAmount);
            // Clears the static Instance so later tests do not see this controller.
            instance.SetValue(null, null);
        }
    }
}
