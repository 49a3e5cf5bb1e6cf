using System;

namespace Assets.Scripts.UI
{
    public static class InputFieldExtension
    {
        public static char ValidateNoNewLine(string text, int charIndex, char addedChar)
        {
            throw new NotImplementedException();
        }
    }
}
