/*
 * A result type with no members, carrying no data.
 */
namespace Valvatro.Api.Common.Results
{
    public class UpdateBookmarkPositionResult
    {

    }
}
