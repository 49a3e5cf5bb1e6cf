namespace Assets.Scripts.Components.Menu
{
    public class ScrollMenuComponent : BaseMenuComponent
    {

    }
}
