using System;
using System.Collections;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    public static class ValvatroRemoteControlClient
    {
        public static IEnumerator Press(string keyCode, int count, Action<ErrorCodeResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static string Target { get; set; }
    }
}
