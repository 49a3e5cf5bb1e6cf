using System;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Fires onKc when the keys of the sequence are pressed one after the other. A wrong key starts
    /// the sequence over (counting as its first key when it is one).
    /// </summary>
    public class KceeHelper : MonoBehaviour
    {
        private int _position;

        public InputEnum[] keycodes { get; set; }

        public UnityEvent onKc { get; set; }

        void Update()
        {
            if (keycodes == null || keycodes.Length == 0 || !Input.anyKeyDown)
            {
                return;
            }

            if (IsKeyDown(keycodes[_position]))
            {
                _position++;
            }
            else
            {
                _position = IsKeyDown(keycodes[0]) ? 1 : 0;
            }

            if (_position == keycodes.Length)
            {
                _position = 0;
                if (onKc != null)
                {
                    onKc.Invoke();
                }
            }
        }

        /// <summary>
        /// key_N is the digit N of the keyboard or the keypad; any other key_X is the key X.
        /// </summary>
        private static bool IsKeyDown(InputEnum key)
        {
            string name = key.ToString().Substring("key_".Length);
            if (name.Length == 1 && char.IsDigit(name[0]))
            {
                int digit = name[0] - '0';
                return Input.GetKeyDown(KeyCode.Alpha0 + digit) || Input.GetKeyDown(KeyCode.Keypad0 + digit);
            }
            return Input.GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name));
        }
    }
}
