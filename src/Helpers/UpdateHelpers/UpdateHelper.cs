using System;
using System.Collections;

namespace Assets.Scripts.Helpers.UpdateHelpers
{
    public class UpdateHelper
    {
        public static UpdateHelper Instance { get; private set; }

        public IEnumerator CheckUpdateCoroutine()
        {
            throw new NotImplementedException();
        }
    }
}
