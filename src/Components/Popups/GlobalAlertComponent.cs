using System.Collections;
using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Popups
{
    /// <summary>
    /// Shows the global alert text with an OK button, and stores the alert's index as the last one
    /// shown so that it is not shown again.
    /// </summary>
    public class GlobalAlertComponent : MonoBehaviour
    {
        public void Prepare(string content, int alertIndex)
        {
            var text = new GameObject("Content").AddComponent<Text>();
            text.transform.SetParent(transform, false);
            text.text = content;

            var button = new GameObject("Button.Ok").AddComponent<Button>();
            button.transform.SetParent(transform, false);
            var label = new GameObject("Text").AddComponent<Text>();
            label.transform.SetParent(button.transform, false);
            label.text = LocalizationComponent.TranslateText("Button.Ok");
            button.onClick.AddListener(() => Destroy(gameObject));

            ValvatroBusiness.Instance.Configuration.LastGlobalAlertIndex = alertIndex;
            ValvatroBusiness.Instance.SaveConfiguration();
        }

        public IEnumerator WaitForClose()
        {
            while (this != null)
            {
                yield return null;
            }
        }
    }
}
