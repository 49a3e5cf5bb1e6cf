/*
 * A media item: its id, path, show name and an integer bookmark position.
 */
using System;

namespace Valvatro.Api.Common
{
    public class Media
    {
        public int BookmarkVideoPosition { get; set; }

        public Guid Id { get; set; }

        public string Path { get; set; }

        public string TvShowName { get; set; }
    }
}
