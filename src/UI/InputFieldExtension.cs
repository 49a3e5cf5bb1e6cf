namespace Assets.Scripts.UI
{
    public static class InputFieldExtension
    {
        /// <summary>
        /// Input validator that drops line breaks and keeps every other character.
        /// </summary>
        public static char ValidateNoNewLine(string text, int charIndex, char addedChar)
        {
            return addedChar == '\n' || addedChar == '\r' ? '\0' : addedChar;
        }
    }
}
