namespace Valvatro.Api.Common
{
    public enum FolderType
    {

    }
}
