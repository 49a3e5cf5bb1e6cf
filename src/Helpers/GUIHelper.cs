using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers
{
    public static class GUIHelper
    {
        /// <summary>
        /// A copy of the prefab under the parent, active.
        /// </summary>
        public static GameObject Instanciate(GameObject prefab, GameObject parent)
        {
            GameObject instance = Object.Instantiate(prefab, parent == null ? null : parent.transform);
            instance.name = prefab.name;
            instance.SetActive(true);
            return instance;
        }

        /// <summary>
        /// An empty child object, for the views that build their own widgets.
        /// </summary>
        public static GameObject AddChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A child object holding a Text.
        /// </summary>
        public static Text AddText(Transform parent, string name, string value)
        {
            Text text = AddChild(parent, name).AddComponent<Text>();
            text.text = value;
            return text;
        }

        /// <summary>
        /// Sets a serialized field of a component to a widget of its view, as a prefab holds it.
        /// </summary>
        public static void Wire(Component component, string field, Object widget)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, widget);
        }

        /// <summary>
        /// A child Button with its label as a Text, calling onClick when pressed.
        /// </summary>
        public static Button AddButton(Transform parent, string label, UnityAction onClick)
        {
            return AddButton(parent, "Button", label, onClick);
        }

        public static Button AddButton(Transform parent, string name, string label, UnityAction onClick)
        {
            Button button = AddChild(parent, name).AddComponent<Button>();
            AddText(button.transform, "Label", label);
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
