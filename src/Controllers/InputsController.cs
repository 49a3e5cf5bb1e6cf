using System;
using Assets.Scripts.Components.NavigationHelpers;

namespace Assets.Scripts.Controllers
{
    public static class InputsController
    {
        /// <summary>
        /// Raised when OK is pressed, with the current view.
        /// </summary>
        public static event Action<ViewComponent> OnSubmit;

        internal static void Submit(ViewComponent view)
        {
            OnSubmit?.Invoke(view);
        }
    }
}
