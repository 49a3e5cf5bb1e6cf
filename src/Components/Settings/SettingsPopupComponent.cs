/*
 * Builds the popup in Awake and fills its Rows container from an AdvancedSettingsSection. The
 * section gets two callbacks: Build, which redoes every row, and RefreshChoiceElement, which
 * relabels the button that asked for a choice. AddRow turns each row model into an element
 * component according to its runtime type. The close button starts the settings save on the
 * controller instance, because a coroutine started on this object would stop when the popup is
 * destroyed on the next line.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components.EditMedia;
using Assets.Scripts.Components.Elements;
using Assets.Scripts.Components.Settings.Models;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Settings
{
    /// <summary>
    /// The settings popup: the rows of the advanced section shown through the element
    /// components (a title as a header, a toggle as a toggle element, a button as a button
    /// element, a space as a gap), and a close button that saves the settings.
    /// </summary>
    public class SettingsPopupComponent : MonoBehaviour
    {
        public LanguageSelectAsset LanguageSelectAsset;

        private AdvancedSettingsSection _section;
        private Transform _rows;
        private ButtonElementComponent _choiceElement;

        private void Awake()
        {
            // When the field is null, a new asset is created, so the section always gets a
            // non-null LanguageSelectAsset.
            _section = new AdvancedSettingsSection(RefreshChoiceElement, Build)
            {
                LanguageSelectAsset = LanguageSelectAsset ?? new LanguageSelectAsset()
            };
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText("SettingsPopup.Title"));
            _rows = GUIHelper.AddChild(transform, "Rows").transform;
            GUIHelper.AddButton(transform, "Close", LocalizationComponent.TranslateText("SettingsPopup.Close"), () =>
            {
                ValvatroController.Instance.StartCoroutine(ValvatroClient.SaveSettings(null));
                Destroy(gameObject);
            });
            Build();
        }

        /// <summary>
        /// Makes the rows again from the section.
        /// </summary>
        private void Build()
        {
            // Destroy only takes effect at the end of the frame. Without DetachChildren, the old
            // rows would stay in the container beside the new ones until then.
            foreach (Transform row in _rows)
            {
                Destroy(row.gameObject);
            }
            _rows.DetachChildren();
            // The old chosen button is among the rows just removed, so a later choice has nothing
            // to relabel until a new button is clicked.
            _choiceElement = null;

            foreach (var item in _section.GetItems())
            {
                AddRow(item);
            }
        }

        private void AddRow(SettingsModel item)
        {
            // A row model of any other type adds no row.
            switch (item)
            {
                case SettingsTitleModel title:
                    var header = GUIHelper.AddChild(_rows, "Header").AddComponent<HeaderComponent>();
                    // The caption text is created empty, and the translated title is held in the
                    // UiElement instead.
                    header.Caption = GUIHelper.AddText(header.transform, "Caption", "");
                    header.UiElement = new UiElement { Type = UiElementTypes.Header, Caption = LocalizationComponent.TranslateText(title.TitleKey) };
                    break;

                case SettingsToggleModel toggle:
                    var toggleElement = GUIHelper.AddChild(_rows, "Toggle").AddComponent<ToggleComponent>();
                    // The Toggle, the caption and the UiElement are all set before Init is called.
                    // The model's Value and OnValueChanged are passed on unchanged.
                    toggleElement.Toggle = toggleElement.gameObject.AddComponent<Toggle>();
                    toggleElement.Caption = GUIHelper.AddText(toggleElement.transform, "Caption", "");
                    toggleElement.UiElement = new ToggleUiElement
                    {
                        Type = UiElementTypes.Toggle,
                        Caption = LocalizationComponent.TranslateText(toggle.LabelKey),
                        Value = toggle.Value,
                        OnValueChanged = toggle.OnValueChanged
                    };
                    toggleElement.Init();
                    break;

                case SettingsButtonModel button:
                    var buttonElement = GUIHelper.AddChild(_rows, "Button").AddComponent<ButtonElementComponent>();
                    buttonElement.Button = buttonElement.gameObject.AddComponent<Button>();
                    buttonElement.Caption = GUIHelper.AddText(buttonElement.transform, "Caption", "");
                    buttonElement.UiElement = new UiElement
                    {
                        Type = UiElementTypes.Button,
                        Caption = LocalizationComponent.TranslateText(button.LabelKey),
                        // The clicked button is the one a later choice relabels.
                        OnClickAction = () =>
                        {
                            // This is recorded before the model's handler runs. A choice made
                            // synchronously inside OnClick therefore already finds this button
                            // when RefreshChoiceElement is called.
                            _choiceElement = buttonElement;
                            button.OnClick?.Invoke();
                        }
                    };
                    buttonElement.Init();
                    break;

                case SettingsSpaceModel _:
                    // A gap is only an empty child object.
                    GUIHelper.AddChild(_rows, "Gap");
                    break;
            }
        }

        /// <summary>
        /// Shows the label of the choice just made on the button that asked for it.
        /// </summary>
        private void RefreshChoiceElement(string label)
        {
            // Nothing is relabelled when no button has been clicked since the last Build.
            if (_choiceElement == null)
            {
                return;
            }
            _choiceElement.UiElement.Caption = label;
            // Init runs again after the caption change, in the same way as when the row was built.
            _choiceElement.Init();
        }
    }
}
