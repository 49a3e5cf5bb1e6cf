// Stand-in for the video site's search API (a YouTube Data API "search" call): searches a small
// catalogue given to it (titles, ids, thumbnails, topics). The watch pages live in VideoSite.Watch.cs.
// It answers below its prefix on the loopback server: search and watch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Servers
{
    public partial class VideoSite
    {
        /// <summary>
        /// A video of the catalogue.
        /// </summary>
        public class Video
        {
            public string Id;
            public string Title;
            public string Thumbnail;
            public string[] Topics = new string[0];
        }

        /// <summary>
        /// The videos that the site knows.
        /// </summary>
        public List<Video> Catalogue = new List<Video>();

        /// <summary>
        /// Address of the site, ending with a slash (the configuration's VideoSiteUrl).
        /// </summary>
        public string Url { get; private set; }

        public VideoSite(LoopbackServer server, string prefix = "video-site")
        {
            prefix = prefix.Trim('/');
            Url = server.BaseUrl + prefix + "/";
            server.Register(prefix + "/search", Search);
            server.Register(prefix + "/watch", WatchPage);
        }

        /// <summary>
        /// GET search?q=...&amp;topicId=...&amp;maxResults=...: the videos of the topic whose title
        /// matches the query, in catalogue order. In the query, a space separates terms that must
        /// all match, "|" separates alternatives of a term, and a quoted phrase matches a title
        /// holding all its words.
        /// </summary>
        public Reply Search(Request request)
        {
            string query;
            request.Query.TryGetValue("q", out query);
            string topicId;
            request.Query.TryGetValue("topicId", out topicId);
            int maxResults;
            if (!request.Query.ContainsKey("maxResults") || !int.TryParse(request.Query["maxResults"], out maxResults))
            {
                maxResults = 5;
            }

            List<List<string[]>> terms = ParseQuery(query ?? string.Empty);
            var items = Catalogue
                .Where(v => string.IsNullOrEmpty(topicId) || v.Topics.Contains(topicId))
                .Where(v => Matches(Words(v.Title), terms))
                .Take(maxResults)
                .Select(v => new
                {
                    kind = "youtube#searchResult",
                    id = new { kind = "youtube#video", videoId = v.Id },
                    snippet = new { title = v.Title, thumbnails = new { high = new { url = v.Thumbnail } } }
                })
                .ToList();

            return Reply.Text(JsonSerializer.Serialize(new { kind = "youtube#searchListResponse", items }));
        }

        /// <summary>
        /// Terms that must all match; each is a list of alternatives; each alternative a list of words.
        /// </summary>
        private static List<List<string[]>> ParseQuery(string query)
        {
            var terms = new List<List<string[]>>();
            List<string[]> current = null;
            bool afterBar = false;
            foreach (Match token in Regex.Matches(query, "\"([^\"]*)\"|\\||[^\\s\"|]+"))
            {
                if (token.Value == "|")
                {
                    afterBar = true;
                    continue;
                }
                string[] words = Words(token.Groups[1].Success ? token.Groups[1].Value : token.Value);
                if (current == null || !afterBar)
                {
                    current = new List<string[]>();
                    terms.Add(current);
                }
                current.Add(words);
                afterBar = false;
            }
            return terms;
        }

        private static bool Matches(string[] titleWords, List<List<string[]>> terms)
        {
            return terms.All(alternatives => alternatives.Any(words => words.All(titleWords.Contains)));
        }

        private static string[] Words(string text)
        {
            return Regex.Split(text.ToLowerInvariant(), "[^\\p{L}\\p{N}]+").Where(w => w.Length > 0).ToArray();
        }
    }
}
