/*
 * A result with an error code and an array of FolderInfo that is null until set.
 */
namespace Valvatro.Api.Common.Results
{
    public class FoldersResult
    {
        public ErrorCode ErrorCode { get; set; }

        public FolderInfo[] Folders { get; set; }
    }
}
