using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.PopupWindows
{
    public class AddTokenComponent : MonoBehaviour
    {
        public InputField TokenInput { get; set; }

        public event Action OnChangeAccountEvent;

        public event Action OnSubmitEvent;

        public void SetMailTarget(string email)
        {
            throw new NotImplementedException();
        }

        public void SetTitle(string titleKey)
        {
            throw new NotImplementedException();
        }
    }
}
