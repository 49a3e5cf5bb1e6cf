namespace Assets.Scripts.Business.CrossBarEnums
{
    public enum MenuBarContextsEnum
    {
        CustomButton,

        CustomGroupButton,

        CustomGroupCategory,

        CustomGroupSmartView,

        CustomSynopsis,

        FavouriteSceneButton,

        MovieButton,

        MovieButtonInGroup,

        MovieSynopsis,

        SearchMediaButton,

        TVShowEpisodeButton,

        TVShowEpisodeSynopsis,

        TvShowButton,

        TvShowSeasonButton,

        /// <summary>
        /// Nothing selected, or a button that only opens a menu.
        /// </summary>
        Menu,
    }
}
