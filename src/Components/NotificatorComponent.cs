using System.Collections.Generic;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Shows short messages (a Text under its object for a few seconds, and the log). In Silent
    /// mode the messages are held back and shown when the mode is Verbose again.
    /// </summary>
    public class NotificatorComponent : MonoBehaviour
    {
        /// <summary>
        /// Seconds a notification stays on screen.
        /// </summary>
        public const float DisplaySeconds = 5f;

        private static NotificatorComponent _instance;
        private readonly List<KeyValuePair<string, NotificationType>> _held = new List<KeyValuePair<string, NotificationType>>();
        private NotificatorMode _mode = NotificatorMode.Verbose;

        /// <summary>
        /// The scene's notificator; one is made when the scene has none.
        /// </summary>
        public static NotificatorComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("Notificator").AddComponent<NotificatorComponent>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Shows the message, translated when it is a translation key.
        /// </summary>
        public void Show(string message, NotificationType type)
        {
            if (_mode == NotificatorMode.Silent)
            {
                _held.Add(new KeyValuePair<string, NotificationType>(message, type));
                return;
            }
            string text = LocalizationComponent.TranslateText(message);
            Debug.Log("Notification (" + type + "): " + text);
            Destroy(GUIHelper.AddText(transform, "Notification " + type, text).gameObject, DisplaySeconds);
        }

        public NotificatorMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                if (_mode == NotificatorMode.Verbose)
                {
                    var held = _held.ToArray();
                    _held.Clear();
                    foreach (var notification in held)
                    {
                        Show(notification.Key, notification.Value);
                    }
                }
            }
        }
    }
}
