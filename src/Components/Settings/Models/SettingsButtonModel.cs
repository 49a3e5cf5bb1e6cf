using System;

namespace Assets.Scripts.Components.Settings.Models
{
    /// <summary>
    /// A button row; its label is a translation key or a value shown as it is.
    /// </summary>
    public class SettingsButtonModel : SettingsModel
    {
        public string LabelKey { get; private set; }

        public Action OnClick { get; private set; }

        public SettingsButtonModel(string labelKey, Action onClick)
        {
            LabelKey = labelKey;
            OnClick = onClick;
        }
    }
}
