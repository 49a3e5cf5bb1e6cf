/*
 * Dropdown model holding the popup title, the key-to-value entries, the key preselected at start,
 * and a callback given the popup's selected string.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Components.Elements
{
    public class DropdownUiElement : UiElement
    {
        public string PopupTitle { get; set; }

        public string DefaultSelectedKey { get; set; }

        public Dictionary<string, object> DropdownValuesDictionary;

        public Action<string> OnValueChangedAction;

        public bool IsLabelBeforeButtonEnabled;
    }
}
