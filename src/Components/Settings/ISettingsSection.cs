using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Settings.Models;
using Assets.Scripts.UI;

namespace Assets.Scripts.Components.Settings
{
    /// <summary>
    /// A section of the settings: its rows, and the two callbacks by which it asks the view that
    /// shows it to refresh the element just chosen or the whole section.
    /// </summary>
    public abstract class ISettingsSection
    {
        protected ISettingsSection(Action<string> onRefreshChoiceElement, Action onRefreshSection)
        {
            OnRefreshChoiceElement = onRefreshChoiceElement ?? (k => { });
            OnRefreshSection = onRefreshSection ?? (() => { });
        }

        public abstract List<SettingsModel> GetItems();

        /// <summary>
        /// Sets the label of the element whose choice was just made.
        /// </summary>
        protected Action<string> OnRefreshChoiceElement { get; private set; }

        /// <summary>
        /// Rebuilds the whole section.
        /// </summary>
        protected Action OnRefreshSection { get; private set; }

        /// <summary>
        /// The label shown for a stored key; the key itself when it has no label.
        /// </summary>
        protected string GetLabelFromKey(string key, Dictionary<string, string> labelsByKey)
        {
            if (key != null && labelsByKey != null && labelsByKey.TryGetValue(key, out var label))
            {
                return label;
            }
            return key;
        }

        /// <summary>
        /// Shows a picker of the choices; the choice made goes to onChoice, a cancel sends nothing.
        /// </summary>
        protected IEnumerator ShowOptionChoicesCoroutine(string titleKey, List<string> choices, Action<string> onChoice)
        {
            var popup = new Popup();
            popup.Fill(choices.Distinct().ToDictionary(k => k, k => (object)k), titleKey);
            popup.SelectedValueChanged += k => onChoice?.Invoke(k);
            popup.Show();
            yield return popup.WaitForClose();
        }
    }
}
