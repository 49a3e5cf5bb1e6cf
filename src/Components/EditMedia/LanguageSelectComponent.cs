using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.EditMedia
{
    public class LanguageSelectComponent : MonoBehaviour
    {
        public event Action<string> OnLanguageSelected;

        public void Prepare(string[] languagesToHide)
        {
            throw new NotImplementedException();
        }

        public void SetLanguageAsset(LanguageSelectAsset asset)
        {
            throw new NotImplementedException();
        }

        public void SetTitle(string title)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }
    }
}
