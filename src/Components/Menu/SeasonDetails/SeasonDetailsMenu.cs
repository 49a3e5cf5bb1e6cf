using System;
using System.Collections;
using System.Linq;
using Valvatro.Api.Common;

namespace Assets.Scripts.Components.Menu.SeasonDetails
{
    /// <summary>
    /// The episodes of a season.
    /// </summary>
    public class SeasonDetailsMenu : BaseMenuComponent
    {
        public override bool CanFilterButtons
        {
            get { return true; }
        }

        /// <summary>
        /// Selects the episode after the selected one and hands it back (null after the last).
        /// </summary>
        public IEnumerator SelectNextEpisode(Action<Valvatro.Api.Common.Button> onResult)
        {
            var episodes = VisibleButtons.Where(b => b.Type == ButtonType.TvShowEpisode).ToList();
            int index = SelectedButton == null ? -1 : episodes.FindIndex(b => b.Id == SelectedButton.Id);
            var next = index >= 0 && index + 1 < episodes.Count ? episodes[index + 1] : null;
            if (next != null)
            {
                Select(next);
            }
            onResult(next);
            yield break;
        }
    }
}
