using System;
using System.IO;
using Assets.Scripts.Components.Subtitles;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// External subtitle files beside a video.
    /// </summary>
    public static class ExternalSubtitles
    {
        /// <summary>
        /// Makes the video's gzip-compressed subtitles ("name*.srt.gz") readable by the player:
        /// each one is decompressed beside it and the archive removed. A file that fails is left.
        /// </summary>
        public static void CleanVideoSubtitle(string contextualPath)
        {
            try
            {
                var folder = Path.GetDirectoryName(contextualPath);
                var name = Path.GetFileNameWithoutExtension(contextualPath);
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    return;
                foreach (var archive in Directory.GetFiles(folder, name + "*.gz"))
                {
                    try
                    {
                        File.WriteAllBytes(archive.Substring(0, archive.Length - 3), Decompresseur.Decompress(File.ReadAllBytes(archive)));
                        File.Delete(archive);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
