/*
 * Video width and height as integers, and the framerate as a string.
 */
namespace Valvatro.Api.Common
{
    public class TechnicalInfo
    {
        public int Height { get; set; }

        public string VideoFramerate { get; set; }

        public int Width { get; set; }
    }
}
