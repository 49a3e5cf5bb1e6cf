using System;

namespace Assets.Scripts.Controllers.Applications
{
    public class VirtualRemote
    {
        public void HideOrShow(bool show)
        {
            throw new NotImplementedException();
        }
    }
}
