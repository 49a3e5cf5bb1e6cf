using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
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
        // A clean world in English, with the application controller that runs the section's
        // coroutines.
        private static void Start()
        {
            TestWorld.Reset();
            LanguageLoader.LoadRessource();
            LanguageContext.Instance.Culture = CultureInfo.CreateSpecificCulture("en-US");
            var controller = new GameObject("Valvatro").AddComponent<ValvatroController>();
            typeof(ValvatroController).GetProperty("Instance").SetValue(null, controller);
        }

        private static Transform Popup(string name)
        {
            EngineHost.RunFrame(0.1f);
            return Prefabs.Instance.PopupGrid.Cast<Transform>().LastOrDefault(k => k.name == name && k.gameObject.activeInHierarchy);
        }

        // Invokes the button of the popup whose object name or label is the given text.
        private static void Click(Transform parent, string text)
        {
            var button = parent.GetComponentsInChildren<Button>().First(k => k.name == text || k.GetComponentInChildren<Text>()?.text == text);
            button.onClick.Invoke();
            EngineHost.RunFrame(0.1f);
        }

        private static string Describe(SettingsModel model)
        {
            switch (model)
            {
                case SettingsTitleModel title: return "T:" + title.TitleKey;
                case SettingsToggleModel toggle: return "G:" + toggle.LabelKey;
                case SettingsButtonModel button: return "B:" + button.LabelKey;
                default: return "S";
            }
        }

        // Job 1: the advanced section's rows and what each of them does.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AdvancedSectionRowsDoTheirJobs(bool blurayMenu)
        {
            Start();
            var settings = ValvatroBusiness.Instance.Settings;
            settings.TimeBetweenEpisodes = 10;
            settings.BluRayMenuLaunchBehaviour = "Never";
            TestWorld.Device.BlurayMenu = blurayMenu;
            TestWorld.Device.StartUpOnBoot = true;
            var labels = new List<string>();
            var section = new AdvancedSettingsSection(labels.Add, null);
            var items = section.GetItems();

            var expected = new List<string> { "T:SettingsPopup.FilterOptions", "G:SettingsPopup.SortBarVisibility", "B:SettingsTabOptions.ArticleFilterButton", "S",
                "T:SettingsPopup.PlaybackOptions", "G:SettingsTabOptions.NextEpisodeActive", "T:SettingsTabOptions.NextEpisodeTime", "B:10", "S",
                "B:SettingsTabOptions.CollectionCsv", "S", "T:SettingsTabOptions.SubtitleManagement", "B:SettingsTabOptions.OrderSubtitlesLanguages",
                "G:SettingsTabOptions.AllowHearingImpairedSubtitles", "G:SettingsTabOptions.AllowAiSubtitles" };
            if (blurayMenu)
            {
                expected.AddRange(new[] { "S", "T:SettingTabOptions.BluRayMenu", "B:Never" });
            }
            expected.AddRange(new[] { "S", "T:SettingsTabOptions.BootValvatroOnStartup", "G:SettingsTabOptions.StartValvatroOnBoot" });
            Assert.Equal(expected, items.Select(Describe));
            if (!blurayMenu)
            {
                return;
            }

            // Toggles write their setting; start-on-boot goes through the bridge; the sort bar is
            // refreshed on scroll menus only.
            var manager = new GameObject("Menus").AddComponent<MenuManagerComponent>();
            var scrollMenu = new GameObject("Scroll").AddComponent<ScrollMenuComponent>();
            var plainMenu = new GameObject("Plain").AddComponent<BaseMenuComponent>();
            manager.Menus.Add(scrollMenu);
            manager.Menus.Add(plainMenu);
            var toggles = items.OfType<SettingsToggleModel>().ToList();
            Assert.True(toggles.Last().Value);
            foreach (var toggle in toggles)
            {
                toggle.OnValueChanged(toggle != toggles.Last());
            }
            Assert.True(settings.IsSortBarActivated && settings.NextEpisode && settings.ShowHearingImpairedSubtitles && settings.ShowAiSubtitles);
            Assert.False(TestWorld.Device.StartUpOnBoot);
            Assert.True(scrollMenu.transform.Find("SortBar").gameObject.activeSelf);
            Assert.Equal(0, plainMenu.transform.childCount);

            // Time between episodes: chosen among the four values, shown on its button.
            var buttons = items.OfType<SettingsButtonModel>().ToList();
            buttons[1].OnClick();
            var picker = Popup("Popup");
            Assert.Equal(new[] { "5", "10", "15", "20" }, picker.GetComponentsInChildren<Button>().Select(k => k.GetComponentInChildren<Text>().text));
            Click(picker, "15");
            Assert.Equal(15, settings.TimeBetweenEpisodes);

            // Blu-ray behaviour: chosen by its translated label, stored by its key.
            buttons.Last().OnClick();
            Click(Popup("Popup"), "Ask");
            Assert.Equal("Ask", settings.BluRayMenuLaunchBehaviour);
            Assert.Equal(new[] { "15", "Ask" }, labels);

            // Article filters: trailing newlines removed.
            buttons[0].OnClick();
            var namer = Popup("ContextualViews/PopupWindows/PopupInputFieldSingle");
            namer.GetComponentInChildren<InputField>().text = "le\nla\n\n";
            namer.GetComponentsInChildren<Button>().First().onClick.Invoke();
            Assert.Equal("le\nla", settings.ArticlesFilters);

            // Subtitle languages: reordered, added and changed without duplicates.
            settings.SubtitlesLanguageOrder = "EN,FR";
            settings.InterfaceLanguage = "fr-FR";
            buttons[3].OnClick();
            var choices = Popup("ContextualViews/EditMedia/EditableChoicesWindow");
            var rows = choices.Find("Choices");
            Click(rows.GetChild(1), "Up");
            Click(choices, "New");
            var languages = Popup("ContextualViews/EditMedia/OutlinedLanguageSelectPopup");
            Assert.Null(languages.Find("EN"));
            Assert.Null(languages.Find("FR"));
            Click(languages, "DE");
            rows.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Click(Popup("ContextualViews/EditMedia/OutlinedLanguageSelectPopup"), "ES");
            Click(choices, "Validate");
            Assert.Equal("FR,ES,DE", settings.SubtitlesLanguageOrder);

            // Emptied, the order falls back to the interface language's code.
            buttons[3].OnClick();
            choices = Popup("ContextualViews/EditMedia/EditableChoicesWindow");
            foreach (Transform row in choices.Find("Choices").Cast<Transform>().ToList())
            {
                row.Find("Remove").GetComponent<Button>().onClick.Invoke();
            }
            Click(choices, "Validate");
            Assert.Equal("FR", settings.SubtitlesLanguageOrder);
        }

        // Job 2: the settings popup opened from the bar shows the rows through the element components.
        [Fact]
        public void SettingsPopupFromTheBarShowsWorkingRows()
        {
            Start();
            ValvatroBusiness.Instance.Settings.TimeBetweenEpisodes = 5;
            AbstractContextualBarComponent bar = null;
            var open = Prefabs.Instance.InstanciateAssetBundleView<AbstractContextualBarComponent>("ContextualViews/Crossbar/CrossBar", null, k => bar = k);
            while (open.MoveNext())
            {
            }
            bar.ShowSettings();
            var popup = Popup("ContextualViews/Settings/SettingsPopup");
            var rows = popup.Find("Rows").Cast<Transform>().ToList();
            Assert.Equal(new[] { "Header", "Toggle", "Button", "Gap", "Header", "Toggle", "Header", "Button" }, rows.Take(8).Select(k => k.name));
            Assert.Equal("Filters", rows[0].GetComponent<HeaderComponent>().Caption.text);

            // The toggle element writes the setting.
            rows[5].GetComponent<ToggleComponent>().Toggle.isOn = true;
            Assert.True(ValvatroBusiness.Instance.Settings.NextEpisode);

            // The button element opens the picker; the choice is shown on that button.
            var timeButton = rows[7].GetComponent<ButtonElementComponent>();
            Assert.Equal("5", timeButton.Caption.text);
            timeButton.Button.onClick.Invoke();
            Click(Popup("Popup"), "20");
            Assert.Equal(20, ValvatroBusiness.Instance.Settings.TimeBetweenEpisodes);
            Assert.Equal("20", timeButton.Caption.text);
        }

        // Builds a component on an inactive object, wires its fields as a prefab would, then
        // activates it so that Awake sees them.
        private static T Build<T>(params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                typeof(T).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
            }
            go.SetActive(true);
            return component;
        }

        private static T Widget<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        private static string SpriteName(Image image)
        {
            return image.sprite == null ? null : image.sprite.name.Split('/').Last();
        }

        // Job 3: element components bind a UiElement to their widgets.
        [Fact]
        public void ElementComponentsBindTheirUiElement()
        {
            Start();
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Button: each Init rebinds the click action, the earlier one is dropped.
                int first = 0, second = 0;
                var button = Widget<ButtonElementComponent>("Button");
                button.Button = button.gameObject.AddComponent<Button>();
                button.UiElement = new UiElement { OnClickAction = () => first++ };
                button.Init();
                button.UiElement = new UiElement { OnClickAction = () => second++ };
                button.Init();
                button.Button.onClick.Invoke();
                Assert.Equal((0, 1), (first, second));

                // Dropdown: label before the button, values filled, the default key applied
                // without a callback, later choices reach it.
                var chosen = new List<string>();
                var dropdown = Widget<DropdownElementComponent>("Dropdown");
                dropdown.Button = dropdown.gameObject.AddComponent<Button>();
                (dropdown.Label, dropdown.Gap, dropdown.popup) = (Widget<Text>("Label"), new GameObject("Gap"), new Popup());
                dropdown.Label.gameObject.SetActive(false);
                dropdown.UiElement = new DropdownUiElement
                {
                    PopupTitle = "SettingTabOptions.BluRayMenu", IsLabelBeforeButtonEnabled = true, DefaultSelectedKey = "b",
                    DropdownValuesDictionary = new Dictionary<string, object> { { "a", "Always" }, { "b", "Never" } }, OnValueChangedAction = chosen.Add
                };
                dropdown.Init();
                Assert.True(dropdown.Label.gameObject.activeSelf);
                Assert.Equal(("Blu-ray menu at launch", "b"), (dropdown.Label.text, dropdown.popup.SelectedKey));
                Assert.Empty(chosen);
                dropdown.Button.onClick.Invoke();
                Click(Popup("Popup"), "Always");
                Assert.Equal(new[] { "a" }, chosen);

                // Slider and its decimal field in step, captions to two decimals.
                float reported = -1;
                var slider = Widget<SliderComponent>("Slider");
                slider.Slider = slider.gameObject.AddComponent<Slider>();
                slider.MinValueCaption = Widget<Text>("Min");
                slider.MaxValueCaption = Widget<Text>("Max");
                slider.Inputfield = Widget<InputField>("Input");
                slider.UiElement = new SliderUiElement { MinValue = 1, MaxValue = 10, Value = 2.5f, OnValueChanged = v => reported = v };
                EngineHost.RunFrame(0.1f);
                Assert.Equal(("1.00", "10.00", "2.50", 2.5f), (slider.MinValueCaption.text, slider.MaxValueCaption.text, slider.Inputfield.text, reported));
                slider.Inputfield.text = "";
                slider.Inputfield.SimulateTyping("7.25\n");
                slider.Inputfield.SimulateEndEdit();
                Assert.Equal((7.25f, "7.25", 7.25f), (slider.Slider.value, slider.Inputfield.text, reported));
                slider.Slider.value = 4;
                Assert.Equal(("4.00", 4f), (slider.Inputfield.text, reported));
                slider.Inputfield.text = "abc";
                Assert.ThrowsAny<FormatException>(() => slider.Inputfield.SimulateEndEdit());
                Assert.Equal(4f, slider.Slider.value);

                // Toggle: the starting value does not reach the callback, later changes do.
                var values = new System.Collections.Generic.List<bool>();
                var toggle = Widget<ToggleComponent>("Toggle");
                toggle.Toggle = toggle.gameObject.AddComponent<Toggle>();
                toggle.Caption = Widget<Text>("Caption");
                toggle.UiElement = new ToggleUiElement { Caption = "Loop", Value = true, OnValueChanged = values.Add };
                toggle.Init();
                Assert.True(toggle.Toggle.isOn);
                toggle.Toggle.isOn = false;
                Assert.Equal(new[] { false }, values);
                Assert.Equal("Loop", toggle.Caption.text);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // Job 4: the outlined components follow their CustomButton's selection and clicks.
        [Fact]
        public void OutlinedComponentsFollowTheirButton()
        {
            TestWorld.Reset();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // Outlined button: translated label, sprites and text colour.
            var clicks = new System.Collections.Generic.List<int>();
            var text = Widget<Text>("Text");
            text.gameObject.AddComponent<LocalizationComponent>();
            var outlined = Build<OutlinedButtonComponent>(("Button", Widget<CustomButton>("Ok")), ("ButtonText", text), ("ButtonImage", Widget<Image>("Image")));
            outlined.Init("EditableChoices.Validate", clicks.Add);
            Assert.Equal("Validate", text.text);
            outlined.Button.Select();
            Assert.Equal(("outline-button-selected", Color.white), (SpriteName(outlined.ButtonImage), text.color));
            outlined.Button.onClick.Invoke();
            Assert.Equal(("outline-button-clicked", Color.black), (SpriteName(outlined.ButtonImage), text.color));
            Assert.Equal(new[] { 0 }, clicks);

            // Dropdown button: handlers are attached at Start.
            var dropdown = Build<OutlinedDropdownButtonComponent>(("Button", Widget<CustomButton>("Dropdown")), ("ButtonImage", Widget<Image>("DropdownImage")));
            EngineHost.RunFrame(0.1f);
            dropdown.Button.Select();
            // Selecting another button deselects the one selected before.
            Assert.Equal("outline-button-disabled", SpriteName(outlined.ButtonImage));
            Assert.Equal("outline-dropdown-button-selected", SpriteName(dropdown.ButtonImage));

            // Simple logo: a null sprite hides the background.
            var background = Widget<Image>("Background");
            var logoButton = Widget<CustomButton>("Logo");
            var selected = Resources.Load<Sprite>("logo-selected");
            Build<OutlinedSimpleLogoComponent>(("_background", background), ("_customButton", logoButton), ("_onSelectedSprite", selected), ("_onUnselectedSprite", null));
            logoButton.Select();
            Assert.Equal("outline-dropdown-button-unselected", SpriteName(dropdown.ButtonImage));
            Assert.True(background.enabled && background.sprite == selected);
            dropdown.Button.Select();
            Assert.False(background.enabled);

            // Tab logo: selector while selected, background faded through its CanvasGroup.
            var selector = Widget<Image>("Selector");
            var tabBackground = Widget<Image>("TabBackground");
            var group = tabBackground.gameObject.AddComponent<CanvasGroup>();
            var tabButton = Widget<CustomButton>("Tab");
            var tab = Build<OutlinedTabLogoComponent>(("_background", tabBackground), ("_selector", selector), ("_customButton", tabButton));
            tabButton.Select();
            Assert.True(selector.enabled);
            tab.ChangeBackgroundStatus(false);
            Assert.Equal(0f, group.alpha);

            // Edit-media option: highlight only while selected.
            var optionImage = Widget<Image>("OptionImage");
            var optionButton = Widget<CustomButton>("Option");
            Build<OutlinedEditMediaChoicePopupOptionComponent>(("Button", optionButton), ("ButtonImage", optionImage));
            optionButton.Select();
            Assert.False(selector.enabled);
            Assert.True(optionImage.enabled);

            // Top banner button: selector shown, then OnSelected raised.
            var bannerSelector = Widget<Image>("BannerSelector");
            var bannerButton = Widget<CustomButton>("Banner");
            var banner = Build<TopBannerButtonComponent>(("_selector", bannerSelector), ("_background", Widget<Image>("BannerBackground")), ("_customButton", bannerButton));
            bool selectorShownFirst = false;
            banner.OnSelected = () => selectorShownFirst = bannerSelector.enabled;
            bannerSelector.enabled = false;
            bannerButton.Select();
            Assert.True(selectorShownFirst);
            Assert.False(optionImage.enabled);
        }

        // Job 4: the input timer shows the key listener's time left.
        [Fact]
        public void InputTimerFillsInvertedFromTheKeyListener()
        {
            TestWorld.Reset();
            var root = new GameObject("Root");
            root.SetActive(false);
            var controller = root.AddComponent<RootController>();
            var listener = Widget<KeyListenerComponent>("KeyListener");
            typeof(RootController).GetField("_keyListener", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, listener);
            var instance = typeof(RootController).GetProperty("Instance");
            instance.SetValue(null, controller);
            try
            {
                var fill = Widget<Image>("Fill");
                Build<OutlinedInputTimerComponent>(("_timer", fill));
                EngineHost.RunFrames(0.75f, 0.25f);
                Assert.InRange(listener.GetNormalizedTimer(), 0.2f, 0.3f);
                Assert.Equal(1 - listener.GetNormalizedTimer(), fill.fillAmount, 0.09f);
                EngineHost.RunFrames(3f, 0.25f);
                Assert.Equal(0f, fill.fillAmount);
            }
            finally
            {
                instance.SetValue(null, null);
            }
        }
    }
}
