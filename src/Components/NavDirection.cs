namespace Assets.Scripts.Components
{
    public enum NavDirection
    {

    }
}
