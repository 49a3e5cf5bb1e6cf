namespace Assets.Scripts.Components.Menu
{
    public enum MenuType
    {
        /// <summary>
        /// The main menu: loading it closes every open menu.
        /// </summary>
        Main,

        /// <summary>
        /// A menu opened from a button of another menu.
        /// </summary>
        Sub,

        Bonus,

        MireVideo,

        /// <summary>
        /// The search views: a query field above the results list.
        /// </summary>
        Search,
    }
}
