/*
 * Folder entry kinds; LocalDevice comes first, so it is the default value.
 */
namespace Valvatro.Api.Common
{
    public enum FolderInfoType
    {
        LocalDevice,

        LocalFolder,

        ServerDevice,

        SharedFolder,

        SharedFolderSub,

        ValvatroShareDevice,
    }
}
