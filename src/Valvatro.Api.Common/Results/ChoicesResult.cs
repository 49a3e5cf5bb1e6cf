using System.Collections.Generic;

namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// Things to choose from (key to label), with the one chosen now.
    /// </summary>
    public class ChoicesResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Dictionary<string, string> Choices { get; set; }

        public string Selected { get; set; }
    }
}
