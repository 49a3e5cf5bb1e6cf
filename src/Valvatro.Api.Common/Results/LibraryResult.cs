namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// The whole library: every menu with its buttons, and every media.
    /// </summary>
    public class LibraryResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Menu[] Menus { get; set; }

        public Media[] Media { get; set; }
    }
}
