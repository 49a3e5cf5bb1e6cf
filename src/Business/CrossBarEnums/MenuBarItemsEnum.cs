namespace Assets.Scripts.Business.CrossBarEnums
{
    public enum MenuBarItemsEnum
    {

    }
}
