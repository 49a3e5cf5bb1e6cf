/*
 * Describes what the contextual bar acts on and maps it to a MenuBarContextsEnum. ContextType is
 * worked out on every read from the runtime type of Source, the IsSynopsis flag and the last menu
 * of the MenuManagerComponent instance. The result can therefore change when the menus change,
 * even though Source stays the same.
 */
using Assets.Scripts.Business.CrossBarEnums;
using Assets.Scripts.Components.Menu;
using Valvatro.Api.Common;

namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// What the contextual bar works on: the selected button (or nothing) of the current menu.
    /// </summary>
    public class MenuBarContext
    {
        public object Source { get; set; }

        /// <summary>
        /// True when the source is shown in its synopsis rather than as a button of a menu.
        /// </summary>
        public bool IsSynopsis { get; set; }

        /// <summary>
        /// The kind of selection, from the source's type and the menu it sits in.
        /// </summary>
        public MenuBarContextsEnum ContextType
        {
            get
            {
                // This test comes before the Button cast, because a FavouriteSceneButton is also a
                // Button and would otherwise be sorted by its Type.
                if (Source is FavouriteSceneButton)
                {
                    return MenuBarContextsEnum.FavouriteSceneButton;
                }
                Button button = Source as Button;
                // A null source, or any object that is not a Button, counts as the menu itself.
                if (button == null)
                {
                    return MenuBarContextsEnum.Menu;
                }
                // When there is no menu manager there is no menu, and the menu-dependent cases
                // below give their plain results.
                BaseMenuComponent menu = MenuManagerComponent.Instance == null ? null : MenuManagerComponent.Instance.LastMenuComponent;
                bool isMedia = button.Type == ButtonType.Movie || button.Type == ButtonType.TvShow || button.Type == ButtonType.TvShowEpisode;
                // Search results take priority. A movie, show or episode button in a
                // SearchMenuComponent gives SearchMediaButton unless it is shown in its synopsis.
                // For example, an episode button in the search menu gives SearchMediaButton with
                // IsSynopsis false, and TVShowEpisodeSynopsis with it true.
                if (!IsSynopsis && isMedia && menu is SearchMenuComponent)
                {
                    return MenuBarContextsEnum.SearchMediaButton;
                }
                switch (button.Type)
                {
                    case ButtonType.Movie:
                        if (IsSynopsis)
                        {
                            return MenuBarContextsEnum.MovieSynopsis;
                        }
                        // A movie button counts as InGroup only when the last menu's model has the
                        // CustomGroupMenu code; a missing menu or model gives MovieButton.
                        return menu != null && menu.MenuModel != null && menu.MenuModel.Code == MenuCode.CustomGroupMenu
                            ? MenuBarContextsEnum.MovieButtonInGroup
                            : MenuBarContextsEnum.MovieButton;
                    case ButtonType.TvShow:
                        return MenuBarContextsEnum.TvShowButton;
                    case ButtonType.TvShowSeason:
                        return MenuBarContextsEnum.TvShowSeasonButton;
                    case ButtonType.TvShowEpisode:
                        return IsSynopsis ? MenuBarContextsEnum.TVShowEpisodeSynopsis : MenuBarContextsEnum.TVShowEpisodeButton;
                    case ButtonType.Custom:
                        return IsSynopsis ? MenuBarContextsEnum.CustomSynopsis : MenuBarContextsEnum.CustomButton;
                    case ButtonType.CustomGroup:
                        return MenuBarContextsEnum.CustomGroupButton;
                    case ButtonType.CustomGroupCategory:
                        return MenuBarContextsEnum.CustomGroupCategory;
                    case ButtonType.CustomGroupSmartView:
                        return MenuBarContextsEnum.CustomGroupSmartView;
                    // Folder, Image, List and the Youtube kinds fall back to the menu context.
                    default:
                        return MenuBarContextsEnum.Menu;
                }
            }
        }
    }
}
