/*
 * A result holding file paths; the array starts null, not empty.
 */
namespace Valvatro.Api.Common.Results
{
    public class FilesResult
    {
        public string[] FilesWithPath { get; set; }
    }
}
