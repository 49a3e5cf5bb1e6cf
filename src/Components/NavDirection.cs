namespace Assets.Scripts.Components
{
    /// <summary>
    /// Direction in which the focus leaves a selectable.
    /// </summary>
    public enum NavDirection
    {
        Up,

        Down,

        Left,

        Right,
    }
}
