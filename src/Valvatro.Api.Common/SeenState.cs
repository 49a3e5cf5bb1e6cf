/*
 * Viewing states; NotSeen comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum SeenState
    {
        NotSeen,

        InProgress,

        Seen,
    }
}
