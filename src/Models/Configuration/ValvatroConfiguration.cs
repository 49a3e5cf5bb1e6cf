using System;

namespace Assets.Scripts.Models.Configuration
{
    public class ValvatroConfiguration
    {
        public object GetCredential(string host)
        {
            throw new NotImplementedException();
        }

        public bool AutoUseFourCC { get; set; }

        public string Ip { get; set; }

        public bool IsOffline { get; set; }

        public string LastCultureUsed { get; set; }

        public int LastGlobalAlertIndex { get; set; }

        public int Port { get; set; }

        public bool UseTradeshowScreenSaver { get; set; }
    }
}
