/*
 * Builds a Yes/No popup when Init runs: a title, a message and two buttons, with No selected at
 * first. The first answer marks the popup closed, schedules its destruction and runs OnYes or
 * OnNo. WaitForClose lets a coroutine wait until that happens.
 */
using System;
using System.Collections;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// A Yes / No question; either answer closes the popup.
    /// </summary>
    public class SimpleConfirmPopup : MonoBehaviour
    {
        private bool _closed;

        public void Init(string titleKey, string messageKey)
        {
            GUIHelper.AddText(transform, "Title", LocalizationComponent.TranslateText(titleKey));
            GUIHelper.AddText(transform, "Message", LocalizationComponent.TranslateText(messageKey));
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Yes"), () => Answer(OnYes));
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.No"), () => Answer(OnNo)).Select();
        }

        private void Answer(Action action)
        {
            // A second click in the same frame, before Destroy takes effect, would otherwise run a
            // handler twice.
            if (_closed)
            {
                return;
            }
            _closed = true;
            Destroy(gameObject);
            action?.Invoke();
        }

        public IEnumerator WaitForClose()
        {
            // this != null uses Unity's destroyed-object check, so the wait also ends if the popup
            // is destroyed some other way.
            while (!_closed && this != null)
            {
                yield return null;
            }
        }

        public Action OnNo { get; set; }

        public Action OnYes { get; set; }
    }
}
