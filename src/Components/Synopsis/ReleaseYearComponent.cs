/*
 * Shows the calendar year of a DateTime tick count, and clears the text when the value is null or
 * 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Synopsis
{
    public class ReleaseYearComponent : MonoBehaviour
    {
        [SerializeField]
        private Text _value;

        public void SetValue(long? ticks)
        {
            if (ticks == null || ticks.Value == 0)
            {
                _value.text = null;
                return;
            }

            _value.text = new DateTime(ticks.Value).Year.ToString();
        }
    }
}
