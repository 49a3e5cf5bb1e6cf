using System;
using System.Collections;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    public static class ValvatroCloudClient
    {
        public static IEnumerator ActivateToken(Guid authKey, string token, string deviceId, Action<ErrorCodeResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator Auth(string email, string password, Action<AuthResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator ContactSupport(Action<ContactSupportResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator GetDeviceLicence(Guid authKey, string deviceId, string token, Action<DeviceLicenceResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator IsAlive(Action<IsAliveResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator ValidationCode(string email, string code, Action<ValidationCodeResult> onResult)
        {
            throw new NotImplementedException();
        }
    }
}
