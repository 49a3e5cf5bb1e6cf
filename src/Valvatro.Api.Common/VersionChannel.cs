/*
 * Release channels; Dev comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum VersionChannel
    {
        Dev,

        Prod,
    }
}
