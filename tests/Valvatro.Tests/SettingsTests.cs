using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Controllers;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Valvatro.Tests
{
    public class SettingsTests
    {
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
            TestWorld.Reset();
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

                // Header and label show their caption once started.
                var header = Widget<HeaderComponent>("Header");
                header.Caption = Widget<Text>("HeaderCaption");
                header.UiElement = new UiElement { Caption = "Playback" };
                var label = Widget<LabelComponent>("Label");
                label.Caption = Widget<Text>("LabelCaption");
                label.UiElement = new UiElement { Caption = "Seconds" };
                EngineHost.RunFrame(0.1f);
                Assert.Equal(("Playback", "Seconds"), (header.Caption.text, label.Caption.text));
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
