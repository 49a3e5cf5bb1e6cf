/*
 * A result holding one title string, which is null until set.
 */
namespace Valvatro.Api.Common.Results
{
    public class TitleByItemIdResult
    {
        public string Title { get; set; }
    }
}
