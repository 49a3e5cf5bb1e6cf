using System;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Helpers.PlayerHelpers;

namespace Assets.Scripts.Components.Playback
{
    public class AskPlaybackOptionsComponent : MonoBehaviour
    {
        public IEnumerator Init()
        {
            throw new NotImplementedException();
        }

        public IEnumerator WaitForClose()
        {
            throw new NotImplementedException();
        }

        public PlayBackInformation CurrentPlayBackInformation { get; set; }
    }
}
