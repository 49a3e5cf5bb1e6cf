using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Settings.Models;

namespace Assets.Scripts.Components.Settings
{
    public abstract class ISettingsSection
    {
        protected ISettingsSection(Action<string> onRefreshChoiceElement, Action onRefreshSection)
        {
            throw new NotImplementedException();
        }

        public abstract List<SettingsModel> GetItems();

        protected string GetLabelFromKey(string key, Dictionary<string, string> labelsByKey)
        {
            throw new NotImplementedException();
        }

        protected IEnumerator ShowOptionChoicesCoroutine(string titleKey, List<string> choices, Action<string> onChoice)
        {
            throw new NotImplementedException();
        }

        protected Action<string> OnRefreshChoiceElement { get; set; }
    }
}
