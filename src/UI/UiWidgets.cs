using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Makes the plain widgets that the popups built in code are made of.
    /// </summary>
    internal static class UiWidgets
    {
        public static GameObject AddChild(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }

        public static Text AddText(Transform parent, string name, string text)
        {
            var label = AddChild(parent, name).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button with its label in a child Text.
        /// </summary>
        public static Button AddButton(Transform parent, string name, string label, UnityAction onClick)
        {
            var button = AddChild(parent, name).AddComponent<Button>();
            AddText(button.transform, "Label", label);
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
