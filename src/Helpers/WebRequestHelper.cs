using System;
using System.Collections.Generic;

namespace Assets.Scripts.Helpers
{
    public class WebRequestHelper
    {
        public byte[] GetData(string url, Dictionary<string, string> headers, byte[] body, int timeOut, string a, string b)
        {
            throw new NotImplementedException();
        }

        public string GetStringUtf8(string url, Dictionary<string, string> headers = null, byte[] body = null, int timeOut = 0)
        {
            throw new NotImplementedException();
        }
    }
}
