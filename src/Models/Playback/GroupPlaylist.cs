/*
 * Buttons to play in order, and whether the list loops; MediasToPlay starts null.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Models.Playback
{
    public class GroupPlaylist
    {
        public bool IsLooping { get; set; }

        public List<Valvatro.Api.Common.Button> MediasToPlay { get; set; }
    }
}
