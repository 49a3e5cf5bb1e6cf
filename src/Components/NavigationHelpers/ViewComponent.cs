using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Components.NavigationHelpers
{
    public class ViewComponent : MonoBehaviour
    {
        public void FocusOut()
        {
            throw new NotImplementedException();
        }

        public bool DestroyOnCancel { get; set; }

        public bool ForbidScreenSaver { get; set; }

        public UnityEvent OnCancel { get; set; }
    }
}
