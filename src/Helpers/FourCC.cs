using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// The FourCC patch: AVI videos tagged with a DivX codec code, which the player refuses, are
    /// re-tagged XVID (the same MPEG-4 part 2 stream) in their stream header and format.
    /// </summary>
    public static class FourCC
    {
        private const string Target = "XVID";
        private static readonly string[] Patchable = { "DIVX", "DX50", "DIV4", "DIV5", "divx", "dx50" };
        private const int HeaderSize = 64 * 1024;

        /// <summary>
        /// True when the file is an AVI whose video codec code the patch replaces.
        /// </summary>
        public static bool IsSupported(string contextualPath)
        {
            int handler, compression;
            return FindCodes(contextualPath, out _, out handler, out compression) && handler >= 0;
        }

        /// <summary>
        /// Writes the XVID code over the patchable codes; false when nothing could be patched.
        /// </summary>
        public static bool Update(string contextualPath)
        {
            try
            {
                byte[] header;
                int handler, compression;
                if (!FindCodes(contextualPath, out header, out handler, out compression) || handler < 0)
                    return false;
                var code = Encoding.ASCII.GetBytes(Target);
                using (var stream = new FileStream(contextualPath, FileMode.Open, FileAccess.Write))
                {
                    foreach (var offset in new[] { handler, compression }.Where(k => k >= 0))
                    {
                        stream.Position = offset;
                        stream.Write(code, 0, code.Length);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the offsets of the video stream's handler code (strh) and compression code (strf);
        /// -1 for a code that is absent or not patchable.
        /// </summary>
        private static bool FindCodes(string path, out byte[] header, out int handler, out int compression)
        {
            header = null;
            handler = compression = -1;
            try
            {
                if (!File.Exists(path))
                    return false;
                using (var stream = File.OpenRead(path))
                {
                    header = new byte[Math.Min(HeaderSize, stream.Length)];
                    stream.Read(header, 0, header.Length);
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (header.Length < 12 || Ascii(header, 0) != "RIFF" || Ascii(header, 8) != "AVI ")
                return false;

            for (int i = 12; i + 12 <= header.Length; i++)
            {
                if (Ascii(header, i) != "strh" || Ascii(header, i + 8) != "vids")
                    continue;
                if (Patchable.Contains(Ascii(header, i + 12)))
                    handler = i + 12;
                int strhSize = BitConverter.ToInt32(header, i + 4);
                int strf = i + 8 + strhSize + (strhSize & 1);
                if (strf + 28 <= header.Length && Ascii(header, strf) == "strf" && Patchable.Contains(Ascii(header, strf + 24)))
                {
                    compression = strf + 24;
                    handler = handler < 0 ? compression : handler;
                }
                return true;
            }
            return false;
        }

        private static string Ascii(byte[] bytes, int offset)
        {
            return offset + 4 <= bytes.Length ? Encoding.ASCII.GetString(bytes, offset, 4) : string.Empty;
        }
    }
}
