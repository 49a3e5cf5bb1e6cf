/*
 * Fills the text with a duration given in seconds, shown as total hours and two-digit minutes, or
 * clears it when no value is given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Synopsis
{
    public class DurationComponent : MonoBehaviour
    {
        [SerializeField]
        private Text _value;

        public void SetValue(int? duration)
        {
            if (duration == null)
            {
                _value.text = null;
                return;
            }

            var ts = TimeSpan.FromSeconds(duration.Value);
            // Days are folded into hours and seconds are dropped: 90061 seconds is 1 day, 1 hour,
            // 1 minute and 1 second, and shows as "25:01".
            _value.text = string.Format("{0}:{1:D2}", ts.Hours + ts.Days * 24, ts.Minutes);
        }
    }
}
