/*
 * A search entry with a title and a background hash string.
 */
namespace Valvatro.Api.Common
{
    public class SearchItem
    {
        public string BackgroundHash { get; set; }

        public string Title { get; set; }
    }
}
