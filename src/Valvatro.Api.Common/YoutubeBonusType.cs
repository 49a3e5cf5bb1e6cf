namespace Valvatro.Api.Common
{
    public enum YoutubeBonusType
    {
        OriginalTrailers,
    }
}
