using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Times the wait for the next key of an entry: ResetTimer starts it, every key press starts it
    /// again, and it stops after the time-out.
    /// </summary>
    public class KeyListenerComponent : MonoBehaviour
    {
        [SerializeField]
        private float _timeOut = 3f;

        private float _elapsed = -1f;

        /// <summary>
        /// The part of the time-out already spent, from 0 to 1; 0 when the timer is not running.
        /// </summary>
        public float GetNormalizedTimer()
        {
            return _elapsed < 0 ? 0f : Mathf.Clamp01(_elapsed / _timeOut);
        }

        public void ResetTimer()
        {
            _elapsed = 0f;
        }

        void Update()
        {
            if (_elapsed < 0)
            {
                return;
            }

            if (Input.anyKeyDown)
            {
                _elapsed = 0f;
            }
            else
            {
                _elapsed += Time.deltaTime;
                if (_elapsed >= _timeOut)
                {
                    _elapsed = -1f;
                }
            }
        }
    }
}
