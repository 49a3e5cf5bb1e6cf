namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// The media of a favourite scene and where the scene begins and ends in it.
    /// </summary>
    public class FavouriteSceneResult : MediaResult
    {
        public int BeginInSeconds { get; set; }

        public int EndInSeconds { get; set; }
    }
}
