/*
 * Menu codes; MenuBarContext checks CustomGroupMenu to tell grouped movie buttons apart.
 */
namespace Valvatro.Api.Common
{
    public enum MenuCode
    {
        Standard,

        BonusCategory,

        BonusResult,

        BouquetFilm,

        CustomGroupMenu,

        MireVideo,

        SeasonDetails,

        TransitionMenu,
    }
}
