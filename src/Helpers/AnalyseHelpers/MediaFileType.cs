namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public enum MediaFileType
    {
        /// <summary>A plain video file.</summary>
        File,

        /// <summary>The BDMV folder of a Blu-ray structure.</summary>
        FolderBluray,

        /// <summary>A Blu-ray disc image (.iso).</summary>
        IsoBluray,

        /// <summary>A folder holding a Blu-ray structure (a BDMV sub-folder).</summary>
        StructureBluray,

        Unknown,
    }
}
