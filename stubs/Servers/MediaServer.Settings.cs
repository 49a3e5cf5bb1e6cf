// Stand-in for the maker's media server (settings part): the collection exported as CSV.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Servers
{
    public partial class MediaServer
    {
        /// <summary>
        /// One line per media: id, title, TV show, release date, path; fields quoted as CSV wants.
        /// </summary>
        [Route("Collection/Csv")]
        private Reply CollectionCsv(Request request)
        {
            var csv = new StringBuilder("Id;Title;TvShow;ReleaseDate;Path\n");
            foreach (LibraryMedia media in Library.Media)
            {
                var fields = new[] { media.Id.ToString(), media.Titles.Values.FirstOrDefault(), media.TvShowName, media.ReleaseDate?.ToString(), media.Path };
                csv.Append(string.Join(";", fields.Select(CsvField))).Append('\n');
            }
            return Reply.Text(csv.ToString(), "text/csv");
        }

        private static string CsvField(string value)
        {
            value = value ?? "";
            return value.IndexOfAny(new[] { ';', '"', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
