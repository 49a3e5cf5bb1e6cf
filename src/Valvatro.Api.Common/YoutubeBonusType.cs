namespace Valvatro.Api.Common
{
    /// <summary>
    /// Categories of bonus videos. Each value has a label ("Bonus.{value}") and search terms
    /// ("BonusSearchTerms.{value}") in the translations.
    /// </summary>
    public enum YoutubeBonusType
    {
        OriginalTrailers,

        Trailers,

        Teasers,

        MakingOf,

        Interviews,
    }
}
