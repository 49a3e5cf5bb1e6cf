using System;

namespace Assets.Scripts.Helpers
{
    public static class FourCC
    {
        public static bool IsSupported(string contextualPath)
        {
            throw new NotImplementedException();
        }

        public static bool Update(string contextualPath)
        {
            throw new NotImplementedException();
        }
    }
}
