/*
 * Passes a release year and a duration to the two child components, then shows the separator
 * between them only when both values will be displayed. A release year of 0 counts as missing,
 * matching the year component, which clears its text for 0.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Synopsis
{
    public class ReleaseYearAndDurationComponent : MonoBehaviour
    {
        [SerializeField]
        private ReleaseYearComponent _releaseYear;

        [SerializeField]
        private GameObject _separator;

        [SerializeField]
        private DurationComponent _duration;

        public void SetValues(long? releaseYear, int? duration)
        {
            _releaseYear.SetValue(releaseYear);
            _duration.SetValue(duration);

            if (duration != null && releaseYear != null && releaseYear.Value != 0)
            {
                // The separator's RectTransform is stretched to fill its parent with no offsets
                // each time it is shown.
                this._separator.SetActive(true);
                var rt = _separator.GetComponent<RectTransform>();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
            }
            else
            {
                _separator.SetActive(false);
            }
        }
    }
}
