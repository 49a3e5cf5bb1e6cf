/*
 * Outcome codes for an API call: success, already existing, or failure.
 */
namespace Assets.Scripts.API
{
    public enum ErrorCode
    {
        EverythingOk,

        Exist,

        Failed,
    }
}
