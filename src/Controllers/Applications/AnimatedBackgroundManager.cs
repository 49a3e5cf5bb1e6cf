using System;

namespace Assets.Scripts.Controllers.Applications
{
    public class AnimatedBackgroundManager
    {
        public bool IsAnimatedBackgroundsAvailable()
        {
            throw new NotImplementedException();
        }
    }
}
