using System;

namespace Assets.Scripts.Controllers
{
    public class NavigationController
    {
        public static NavigationController Instance { get; private set; }

        public bool IsCurrentViewForbidsScreenSaver()
        {
            throw new NotImplementedException();
        }
    }
}
