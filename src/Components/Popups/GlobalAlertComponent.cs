using System.Collections;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using UnityEngine;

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
            GUIHelper.AddText(transform, "Content", content);
            GUIHelper.AddButton(transform, LocalizationComponent.TranslateText("Button.Ok"), () => Destroy(gameObject));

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
