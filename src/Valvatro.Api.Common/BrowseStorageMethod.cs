/*
 * Storage browsing methods; Smb comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum BrowseStorageMethod
    {
        Smb,

        Unity,
    }
}
