using System;
using System.Collections;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Helpers.UpdateHelpers
{
    public class ValvatroServiceUpdateHelper : UpdateHelper
    {
        public int CompareVersion(string version1, string version2)
        {
            throw new NotImplementedException();
        }

        public IEnumerator GetAllVersions(Action<AvailableVersionResult> onResult)
        {
            throw new NotImplementedException();
        }

        public VersionInfo GetLastVersion(VersionChannel channel, AvailableVersionResult availableVersions)
        {
            throw new NotImplementedException();
        }
    }
}
