/*
 * Media kinds; Video is the only member and the default value.
 */
namespace Valvatro.Api.Common
{
    public enum MediaType
    {
        Video,
    }
}
