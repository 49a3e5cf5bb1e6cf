namespace Valvatro.Api.Common
{
    public enum YoutubeVideoReadability
    {
        Ban,

        NotDefined,

        OK,
    }
}
