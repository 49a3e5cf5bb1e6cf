/*
 * Confirmation popup that raises OnConfirm and then destroys itself; going back destroys it
 * without raising the event.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Components.FolderMobile
{
    public class OutlinedOSXShareFolderWizzardPopupComponent : MonoBehaviour
    {
        public event Action OnConfirm;

        public void OnValidatePress()
        {
            OnConfirm();
            Destroy(gameObject);
        }

        public void OnBack()
        {
            Destroy(gameObject);
        }
    }
}
