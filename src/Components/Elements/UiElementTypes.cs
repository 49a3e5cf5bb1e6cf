namespace Assets.Scripts.Components.Elements
{
    public enum UiElementTypes
    {

    }
}
