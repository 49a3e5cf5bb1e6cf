using System;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.UI
{
    public class Popup
    {
        public void ClearSelectedValueChangedEvent()
        {
            throw new NotImplementedException();
        }

        public void Fill(Dictionary<string, object> values, string title)
        {
            throw new NotImplementedException();
        }

        public event Action<string> SelectedValueChanged;

        public void SetSelectedKey(string key, bool flag)
        {
            throw new NotImplementedException();
        }

        public void Show(bool canCancel = true)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }

        public Action OnCancel { get; set; }

        public string SelectedKey { get; set; }
    }
}
