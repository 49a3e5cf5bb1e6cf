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
        /// A child object holding a Text, for the views that build their own widgets.
        /// </summary>
        public static Text AddText(Transform parent, string name, string value)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            Text text = go.AddComponent<Text>();
            text.text = value;
            return text;
        }

        /// <summary>
        /// A child Button with its label as a Text, calling onClick when pressed.
        /// </summary>
        public static Button AddButton(Transform parent, string label, UnityAction onClick)
        {
            var go = new GameObject("Button");
            go.transform.SetParent(parent, false);
            Button button = go.AddComponent<Button>();
            AddText(go.transform, "Label", label);
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
