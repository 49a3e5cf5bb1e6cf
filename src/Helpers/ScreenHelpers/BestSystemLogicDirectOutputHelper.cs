using System;
using System.Collections.Generic;

namespace Assets.Scripts.Helpers.ScreenHelpers
{
    public class BestSystemLogicDirectOutputHelper
    {
        public int? GetSystem(string name)
        {
            throw new NotImplementedException();
        }

        public int? GetSystemDependingOnResolution(int width, int height, int framerate)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, int> AvailableSystems { get; set; }
    }
}
