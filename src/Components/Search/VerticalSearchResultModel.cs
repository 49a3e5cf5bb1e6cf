/*
 * Pairs a row's display name with a button, which may be null.
 */
namespace Assets.Scripts.Components.Search
{
    using Valvatro.Api.Common;

    public class VerticalSearchResultModel
    {
        public string Name;
        public Button Button;
    }
}
