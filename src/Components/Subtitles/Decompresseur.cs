using Ionic.Zlib;
using System.IO;

namespace Assets.Scripts.Components.Subtitles
{
    static class Decompresseur
    {
        /// <summary>
        /// Reads the whole gzip payload into memory in 4 KB chunks; corrupt input throws from Read.
        /// Both streams are disposed on every path.
        /// </summary>
        public static byte[] Decompress(byte[] gzip)
        {
            // Create a GZIP stream with decompression mode.
            // ... Then create a buffer and write into while reading from the GZIP stream.
            using (GZipStream stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
            {
                const int size = 4096;
                byte[] buffer = new byte[size];
                using (MemoryStream memory = new MemoryStream())
                {
                    int count = 0;
                    do
                    {
                        // Read may return fewer bytes than asked, so only count bytes are copied;
                        // 0 marks the end of the stream.
                        count = stream.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            memory.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
                    return memory.ToArray();
                }
            }
        }
    }
}
