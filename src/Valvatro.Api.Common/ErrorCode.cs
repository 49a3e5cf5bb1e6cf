/*
 * Error codes for API results. BadCredentials comes first, so a result whose ErrorCode is never
 * set reads as BadCredentials.
 */
namespace Valvatro.Api.Common
{
    public enum ErrorCode
    {
        BadCredentials,

        DeviceAlreadyUsed,

        Error,

        ErrorWhileExtractingYoutubeUrl,

        EverythingOK,

        Failed,

        GenericError,

        NoError,

        NoNullValues,

        None,

        NotFound,

        Ok,

        Success,

        TokenAlreadyObtained,

        TokenAlreadyUsed,

        TokenCloned,

        TokenUsedTooMuch,

        ValidationCodeRequired,
    }
}
