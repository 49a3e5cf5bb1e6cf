namespace Assets.Scripts.Components.Elements
{
    /// <summary>
    /// The kind of widget a UiElement is shown with.
    /// </summary>
    public enum UiElementTypes
    {
        Header,
        Label,
        Button,
        Dropdown,
        Slider,
        Toggle,
        Gap
    }
}
