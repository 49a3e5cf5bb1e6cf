using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Models.Popups;

namespace Assets.Scripts.Components.Popups
{
    public class SimpleFlexibleQuestionPopupComponent : MonoBehaviour
    {
        public void DestroyThis()
        {
            throw new NotImplementedException();
        }

        public void Init(SimpleFlexibleQuestionButtonModel[] buttonsModel, string title, string content, Action onAnswerSelectedAction = null)
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }
    }
}
