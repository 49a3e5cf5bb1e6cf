namespace Assets.Scripts.Components.Menu
{
    public enum MenuType
    {
        Bonus,
    }
}
