/*
 * A result that carries only an ErrorCode.
 */
namespace Valvatro.Api.Common.Results
{
    public class ContactSupportResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}
