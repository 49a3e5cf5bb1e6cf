using System;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class DeviceHelper
    {
        public static DeviceHelper Instance { get; private set; }

        public void SetScreenAutoRotate()
        {
            throw new NotImplementedException();
        }
    }
}
