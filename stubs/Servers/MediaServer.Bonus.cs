// Stand-in for the maker's media server, bonus area: the titles of a media per language, the bonus video
// statuses that the players share (kept in memory), and the pictures of the library at the size asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Servers
{
    public partial class MediaServer
    {
        /// <summary>
        /// A bonus video status as the players share it.
        /// </summary>
        public class VideoStatus
        {
            public string Category;
            public string Language;
            public string Readability;
            public string ThumbnailUrl;
            public string VideoId;
            public string VideoTitle;
        }

        /// <summary>Bonus video statuses of each media, as the players shared them.</summary>
        public Dictionary<Guid, List<VideoStatus>> VideoStatuses = new Dictionary<Guid, List<VideoStatus>>();

        /// <summary>
        /// GET TitleByItemId?mediaId=ID&amp;culture=NAME: the title of the media in that culture, or none.
        /// </summary>
        [Route("TitleByItemId")]
        private Reply TitleByItemId(Request request)
        {
            Guid id;
            LibraryMedia media = Guid.TryParse(BonusQuery(request, "mediaId"), out id) ? Library.Media.FirstOrDefault(m => m.Id == id) : null;
            string title = null;
            if (media != null)
                media.Titles.TryGetValue(BonusQuery(request, "culture") ?? string.Empty, out title);
            return Json(new { Title = title });
        }

        /// <summary>
        /// GET YoutubeStartSearch?mediaId=ID&amp;language=NAME: the statuses shared for the media in that language.
        /// </summary>
        [Route("YoutubeStartSearch")]
        private Reply YoutubeStartSearch(Request request)
        {
            Guid id;
            if (!Guid.TryParse(BonusQuery(request, "mediaId"), out id))
                return Result("NotFound");
            List<VideoStatus> known;
            string language = BonusQuery(request, "language");
            VideoStatus[] statuses = VideoStatuses.TryGetValue(id, out known)
                ? known.Where(s => s.Language == language).ToArray()
                : new VideoStatus[0];
            return Json(new { ErrorCode = "Success", Status = statuses });
        }

        /// <summary>
        /// POST SaveYoutubeSearch?mediaId=ID with an array of statuses: each replaces the one of the
        /// same video, category and language.
        /// </summary>
        [Route("SaveYoutubeSearch")]
        private Reply SaveYoutubeSearch(Request request)
        {
            Guid id;
            VideoStatus[] statuses;
            try
            {
                statuses = Read<VideoStatus[]>(request);
            }
            catch (JsonException)
            {
                statuses = null;
            }
            if (!Guid.TryParse(BonusQuery(request, "mediaId"), out id) || statuses == null)
                return Result("Failed");
            List<VideoStatus> known;
            if (!VideoStatuses.TryGetValue(id, out known))
                VideoStatuses[id] = known = new List<VideoStatus>();
            foreach (VideoStatus status in statuses)
            {
                known.RemoveAll(s => s.VideoId == status.VideoId && s.Category == status.Category && s.Language == status.Language);
                known.Add(status);
            }
            return Result("Success");
        }

        /// <summary>
        /// GET Picture?hash=H&amp;width=W&amp;height=H: the picture of the library as a PNG scaled to
        /// fit in the size asked for (its own size when none is asked), or NotFound.
        /// </summary>
        [Route("Picture")]
        private Reply Picture(Request request)
        {
            string hash = BonusQuery(request, "hash");
            LibraryPicture picture = Library.Pictures.FirstOrDefault(p => p.Hash == hash);
            if (picture == null)
                return Reply.NotFound();
            int width, height;
            int.TryParse(BonusQuery(request, "width"), out width);
            int.TryParse(BonusQuery(request, "height"), out height);
            double scale = 1;
            if (width > 0 && height > 0)
                scale = Math.Min((double)width / picture.Width, (double)height / picture.Height);
            int outWidth = Math.Max(1, (int)Math.Round(picture.Width * scale));
            int outHeight = Math.Max(1, (int)Math.Round(picture.Height * scale));
            return new Reply { ContentType = "image/png", Body = Png(outWidth, outHeight) };
        }

        private static string BonusQuery(Request request, string name)
        {
            string value;
            return request.Query.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// A grey PNG image of that size.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            var raw = new byte[(width * 3 + 1) * height];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = i % (width * 3 + 1) == 0 ? (byte)0 : (byte)128;
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                zlib.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            PngChunk(png, "IHDR", header);
            PngChunk(png, "IDAT", pixels.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void PngChunk(Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            BigEndian(length, 0, data.Length);
            png.Write(length, 0, 4);
            byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var crcBytes = new byte[4];
            BigEndian(crcBytes, 0, (int)~crc);
            png.Write(crcBytes, 0, 4);
        }

        private static void BigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    /// <summary>
    /// A picture of the library: its hash and its size in pixels.
    /// </summary>
    public partial class LibraryPicture
    {
        public string Hash;
        public int Width;
        public int Height;
    }

    public partial class MediaLibrary
    {
        public List<LibraryPicture> Pictures = new List<LibraryPicture>();
    }
}
