namespace Valvatro.Api.Common
{
    public enum MenuCode
    {
        BonusCategory,

        BonusResult,

        BouquetFilm,

        CustomGroupMenu,

        MireVideo,

        SeasonDetails,

        TransitionMenu,
    }
}
