namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// A menu of search results; its media buttons give the bar the search context.
    /// </summary>
    public class SearchMenuComponent : BaseMenuComponent
    {
    }
}
