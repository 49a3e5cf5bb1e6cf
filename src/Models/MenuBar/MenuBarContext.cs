namespace Assets.Scripts.Models.MenuBar
{
    public class MenuBarContext
    {
        public object Source { get; set; }
    }
}
