using System;

namespace Assets.Scripts.Business
{
    public abstract class AbstractValvatroClient
    {
        public static string GetApiKey()
        {
            throw new NotImplementedException();
        }
    }
}
