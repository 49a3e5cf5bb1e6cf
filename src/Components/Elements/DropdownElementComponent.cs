/*
 * Turns a DropdownUiElement into a button that opens a popup list. The popup is filled from the
 * element's dictionary, preselects the default key, and passes each pick to the element's
 * value-changed action.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class DropdownElementComponent : ButtonElementComponent
    {
        private DropdownUiElement _dropdownUiElement;

        public Popup popup;
        public Text Label;
        public GameObject Gap;

        void Start()
        {
            Init();
        }

        void Update()
        {

        }

        public override void Init()
        {
            // base.Init replaces Button.onClick, so the Show listener below has to be added after
            // this call or it would be wiped.
            base.Init();
            _dropdownUiElement = UiElement as DropdownUiElement;

            if (_dropdownUiElement == null)
            {
                return;
            }

            // The label and gap are only switched on here; when the flag is off they keep the
            // state the prefab gives them.
            if (_dropdownUiElement.IsLabelBeforeButtonEnabled)
            {
                Gap.gameObject.SetActive(true);
                Label.gameObject.SetActive(true);
                Label.text = LocalizationComponent.TranslateText(_dropdownUiElement.PopupTitle).Trim();
            }

            popup.ClearSelectedValueChangedEvent();

            Button.onClick.AddListener(() =>
            {
                popup.Show();
            });

            popup.Fill(_dropdownUiElement.DropdownValuesDictionary, _dropdownUiElement.PopupTitle);

            popup.SetSelectedKey(_dropdownUiElement.DefaultSelectedKey, true);

            popup.SelectedValueChanged += s =>
            {
                _dropdownUiElement.OnValueChangedAction(s);
            };
        }
    }
}
