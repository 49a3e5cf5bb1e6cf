using System;
using System.Collections;

namespace Assets.Scripts.Components.Menu.SeasonDetails
{
    public class SeasonDetailsMenu : BaseMenuComponent
    {
        public IEnumerator SelectNextEpisode(Action<Valvatro.Api.Common.Button> onResult)
        {
            throw new NotImplementedException();
        }
    }
}
