using System.Collections;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Shows tutorial steps one after the other, each with its picture and text, and a Next button.
    /// </summary>
    public class WizardComponent : MonoBehaviour
    {
        private bool _next;

        /// <summary>
        /// Shows each step until Next is pressed, then closes; ends early when the wizard is destroyed.
        /// </summary>
        public IEnumerator Show(WizardEnum[] steps)
        {
            var picture = new GameObject("Picture").AddComponent<Image>();
            picture.transform.SetParent(transform, false);
            Text text = GUIHelper.AddText(transform, "Text", null);
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Next"), () => _next = true);

            foreach (WizardEnum step in steps)
            {
                _next = false;
                picture.sprite = Resources.Load<Sprite>("Wizards/" + step);
                text.text = LocalizationComponent.TranslateText("Wizard." + step);
                while (!_next)
                {
                    if (this == null)
                    {
                        yield break;
                    }
                    yield return null;
                }
            }

            Destroy(gameObject);
        }
    }
}
