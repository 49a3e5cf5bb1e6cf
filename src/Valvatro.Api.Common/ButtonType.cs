/*
 * Button kinds; MenuBarContext maps the movie, show, season, episode and Custom kinds to bar
 * contexts.
 */
namespace Valvatro.Api.Common
{
    public enum ButtonType
    {
        Folder,

        Image,

        List,

        Movie,

        TvShow,

        TvShowEpisode,

        TvShowSeason,

        YoutubeCategory,

        YoutubeResult,

        Custom,

        CustomGroup,

        CustomGroupCategory,

        CustomGroupSmartView,
    }
}
