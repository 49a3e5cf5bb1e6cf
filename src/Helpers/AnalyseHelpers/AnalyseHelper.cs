using System;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public static class AnalyseHelper
    {
        public static MediaFileType GetMediaFileTypeFromFolder(string path)
        {
            throw new NotImplementedException();
        }
    }
}
