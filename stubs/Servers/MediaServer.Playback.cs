// Stand-in for the maker's media server, playback area: a media of the library by id (with the position to
// resume it from), and the bookmark positions that the players send.
using System;
using System.Linq;

namespace Servers
{
    public partial class MediaServer
    {
        /// <summary>
        /// GET Media/{id}: the media with its bookmark, or NotFound.
        /// </summary>
        [Route("Media")]
        private Reply GetMedia(Request request)
        {
            Guid id;
            var media = Guid.TryParse(request.Path.Split('/').Last(), out id) ? Library.Media.FirstOrDefault(m => m.Id == id) : null;
            // A button's id gives the media it shows.
            var button = media == null ? FindButton(id) : null;
            media = button == null ? media : Library.Media.FirstOrDefault(m => m.Id == button.MediaId);
            if (media == null)
                return Result("NotFound");
            return Json(new
            {
                ErrorCode = "EverythingOK",
                MediaInfo = new { media.Id, media.Path, media.TvShowName, media.BookmarkVideoPosition },
            });
        }

        public class BookmarkRequest
        {
            public Guid MediaId;
            public int BookmarkInSeconds;
        }

        /// <summary>
        /// POST UpdateBookmarkPosition {MediaId, BookmarkInSeconds}: keeps the position of a known media.
        /// </summary>
        [Route("UpdateBookmarkPosition")]
        private Reply UpdateBookmarkPosition(Request request)
        {
            var bookmark = Read<BookmarkRequest>(request);
            var media = bookmark == null ? null : Library.Media.FirstOrDefault(m => m.Id == bookmark.MediaId);
            if (media == null || bookmark.BookmarkInSeconds < 0)
                return Result("Failed");
            media.BookmarkVideoPosition = bookmark.BookmarkInSeconds;
            return Result("NoError");
        }
    }
}
