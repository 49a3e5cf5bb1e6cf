using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.EditMedia
{
    public class EditableChoicesComponent : MonoBehaviour
    {
        public void AddNewEditableChoice(string choice)
        {
            throw new NotImplementedException();
        }

        public string[] GetChoicesAsDataEntries()
        {
            throw new NotImplementedException();
        }

        public event Action<string[]> OnClose;

        public void Prepare(string titleKey, string[] choices, bool flag)
        {
            throw new NotImplementedException();
        }

        public void SetClickEditChoice(Action<EditableChoiceModel> onClick)
        {
            throw new NotImplementedException();
        }

        public void SetClickNewEditableChoice(Action onClick)
        {
            throw new NotImplementedException();
        }

        public void UpdateEditableChoice(EditableChoiceModel model, string choice)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }
    }
}
