using System;
using Assets.Scripts.Components.NavigationHelpers;

namespace Assets.Scripts.Controllers
{
    public static class InputsController
    {
        public static event Action<ViewComponent> OnSubmit;
    }
}
