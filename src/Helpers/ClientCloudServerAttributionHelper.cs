using System;
using System.Collections;

namespace Assets.Scripts.Helpers
{
    public class ClientCloudServerAttributionHelper
    {
        public IEnumerator ComputeCloudServerAttribution()
        {
            throw new NotImplementedException();
        }
    }
}
