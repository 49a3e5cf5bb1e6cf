namespace Valvatro.Api.Common
{
    /// <summary>
    /// Whether a bonus video could be played: not checked yet, playable, or banned.
    /// </summary>
    public enum YoutubeVideoReadability
    {
        NotDefined,

        OK,

        Ban,
    }
}
