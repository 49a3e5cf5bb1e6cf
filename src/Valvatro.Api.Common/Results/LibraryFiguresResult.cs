/*
 * A result with an error code and counts keyed by string; the dictionary starts null.
 */
using System.Collections.Generic;

namespace Valvatro.Api.Common.Results
{
    public class LibraryFiguresResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Dictionary<string, int> Figures { get; set; }
    }
}
