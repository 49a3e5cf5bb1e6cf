using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Components.NavigationHelpers
{
    /// <summary>
    /// A view (screen or popup) that takes the remote's focus while it is open: the most recently
    /// opened one is the current view. Back (Escape) cancels it, OK (Return) submits it.
    /// </summary>
    public class ViewComponent : MonoBehaviour
    {
        void OnEnable()
        {
            NavigationController.Instance.Open(this);
        }

        void OnDisable()
        {
            NavigationController.Instance.Close(this);
        }

        void Update()
        {
            if (NavigationController.Instance.CurrentView != this)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The view beneath, which takes the focus now, does not take the same back again.
                Input.ResetInputAxes();
                OnCancel.Invoke();
                if (DestroyOnCancel)
                {
                    FocusOut();
                    Destroy(gameObject);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                InputsController.Submit(this);
            }
        }

        /// <summary>
        /// Gives the focus back to the view opened before this one.
        /// </summary>
        public void FocusOut()
        {
            NavigationController.Instance.Close(this);
        }

        public bool DestroyOnCancel { get; set; } = true;

        public bool ForbidScreenSaver { get; set; }

        public UnityEvent OnCancel { get; set; } = new UnityEvent();
    }
}
