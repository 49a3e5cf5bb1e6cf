using System;
using System.IO;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public static class AnalyseHelper
    {
        /// <summary>
        /// Tells a plain file, a Blu-ray image, a Blu-ray structure (folder holding BDMV) and the BDMV
        /// folder itself apart; a missing path or another folder is Unknown.
        /// </summary>
        public static MediaFileType GetMediaFileTypeFromFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
                return MediaFileType.Unknown;

            if (Directory.Exists(path))
            {
                if (Directory.Exists(Path.Combine(path, "BDMV")))
                    return MediaFileType.StructureBluray;
                if (File.Exists(Path.Combine(path, "index.bdmv")))
                    return MediaFileType.FolderBluray;
                return MediaFileType.Unknown;
            }

            if (File.Exists(path))
                return path.EndsWith(".iso", StringComparison.OrdinalIgnoreCase) ? MediaFileType.IsoBluray : MediaFileType.File;

            return MediaFileType.Unknown;
        }
    }
}
