namespace Valvatro.Api.Common
{
    /// <summary>
    /// How a library folder is reached: through a network share, or on a removable drive found by
    /// its storage id.
    /// </summary>
    public enum FolderType
    {
        Network,

        Removable,
    }
}
