/*
 * An enum with no members, so only the unnamed default value 0 exists.
 */
namespace Valvatro.Api.Common
{
    public enum SearchType
    {

    }
}
