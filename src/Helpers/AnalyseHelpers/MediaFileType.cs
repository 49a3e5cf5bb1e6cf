namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public enum MediaFileType
    {
        FolderBluray,

        IsoBluray,

        StructureBluray,

        Unknown,
    }
}
