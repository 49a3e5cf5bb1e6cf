using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Business.Authentication;

namespace Assets.Scripts.Components.PopupWindows
{
    public class LogInComponent : MonoBehaviour
    {
        public InputField Email { get; set; }

        public UnityEvent OnLogin { get; set; }

        public InputField Password { get; set; }

        public void SetErrorMessage(Valvatro.Api.Common.ErrorCode errorCode)
        {
            throw new NotImplementedException();
        }

        public void SetErrorMessage(TimeoutTypes timeoutType)
        {
            throw new NotImplementedException();
        }
    }
}
