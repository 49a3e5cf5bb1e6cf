using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A picker: a popup with its title and one button per key, labelled with the key's value.
    /// Choosing a button selects its key and closes the popup; back closes it when it may be cancelled.
    /// </summary>
    public class Popup
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();
        private string _title;
        private GameObject _view;

        public void ClearSelectedValueChangedEvent()
        {
            SelectedValueChanged = null;
        }

        public void Fill(Dictionary<string, object> values, string title)
        {
            _values = values ?? new Dictionary<string, object>();
            _title = title;
        }

        public event Action<string> SelectedValueChanged;

        /// <summary>
        /// Selects the key; with notify the SelectedValueChanged listeners are told.
        /// </summary>
        public void SetSelectedKey(string key, bool notify)
        {
            SelectedKey = key;
            if (notify)
            {
                SelectedValueChanged?.Invoke(key);
            }
        }

        public void Show(bool canCancel = true)
        {
            Close();
            _view = new GameObject("Popup");
            _view.transform.SetParent(Prefabs.Instance.PopupGrid, false);
            ViewComponent view = _view.AddComponent<ViewComponent>();
            view.DestroyOnCancel = canCancel;
            view.OnCancel.AddListener(() =>
            {
                if (canCancel)
                {
                    OnCancel?.Invoke();
                    Close();
                }
            });
            GUIHelper.AddText(_view.transform, "Title", LocalizationComponent.TranslateText(_title));
            foreach (KeyValuePair<string, object> value in _values)
            {
                string key = value.Key;
                Button button = GUIHelper.AddButton(_view.transform, Convert.ToString(value.Value), () =>
                {
                    Close();
                    SetSelectedKey(key, true);
                });
                if (key == SelectedKey)
                {
                    button.Select();
                }
            }
        }

        private void Close()
        {
            if (_view != null)
            {
                UnityEngine.Object.Destroy(_view);
            }
            _view = null;
        }

        /// <summary>
        /// Yields until the popup is closed.
        /// </summary>
        public IEnumerator WaitForClose()
        {
            while (_view != null)
            {
                yield return null;
            }
        }

        public Action OnCancel { get; set; }

        public string SelectedKey { get; set; }
    }
}
