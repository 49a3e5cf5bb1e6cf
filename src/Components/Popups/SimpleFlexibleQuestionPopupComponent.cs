using System;
using System.Collections;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// A question with one button per answer; any answer closes the popup.
    /// </summary>
    public class SimpleFlexibleQuestionPopupComponent : MonoBehaviour
    {
        private bool _closed;

        public void DestroyThis()
        {
            _closed = true;
            Destroy(gameObject);
        }

        /// <summary>
        /// Shows the title, the content and the answers (translation keys or plain text). A chosen
        /// answer runs its OnSelected, then onAnswerSelectedAction, then closes the popup.
        /// </summary>
        public void Init(SimpleFlexibleQuestionButtonModel[] buttonsModel, string title, string content, Action onAnswerSelectedAction = null)
        {
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText(title));
            GUIHelper.AddText(transform, "Content", LocalizationComponent.TranslateText(content));
            foreach (SimpleFlexibleQuestionButtonModel answer in buttonsModel)
            {
                Button button = GUIHelper.AddButton(transform, LocalizationComponent.TranslateText(answer.AnswerValue), () =>
                {
                    if (_closed)
                    {
                        return;
                    }
                    answer.OnSelected?.Invoke();
                    onAnswerSelectedAction?.Invoke();
                    DestroyThis();
                });
                if (answer.DefaultSelected)
                {
                    button.Select();
                }
            }
        }

        /// <summary>
        /// Yields until the popup is closed.
        /// </summary>
        public IEnumerator WaitForClose()
        {
            while (!_closed && this != null)
            {
                yield return null;
            }
        }
    }
}
