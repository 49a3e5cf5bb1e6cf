namespace Assets.Scripts.Components.Menu
{
    public class SearchMenuComponent
    {

    }
}
