/*
 * Drives an image fill from the key listener's normalized timer. Start resets the timer and
 * empties the fill, and each frame the fill is set to one minus the timer value.
 */
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class OutlinedInputTimerComponent : MonoBehaviour
    {
        [SerializeField] private Image _timer;
        public void Start()
        {
            RootController.Instance.KeyListener.ResetTimer();
            _timer.fillAmount = 0;
        }

        private void Update()
        {
            if (RootController.Instance?.KeyListener?.GetNormalizedTimer() is not null)
            {
                var normalizedFillAmount = RootController.Instance.KeyListener.GetNormalizedTimer();

                // A timer of 0 gives an empty fill rather than a full one; any other value is
                // inverted, so 0.25 gives 0.75.
                if (normalizedFillAmount == 0)
                {
                    _timer.fillAmount = normalizedFillAmount;
                }
                else
                {
                    _timer.fillAmount = 1 - RootController.Instance.KeyListener.GetNormalizedTimer();
                }
            }
            else
            {
                _timer.fillAmount = 0;
            }
        }
    }
}
