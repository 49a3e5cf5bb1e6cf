namespace Valvatro.Api.Common
{
    public enum SeenState
    {
        InProgress,

        Seen,
    }
}
