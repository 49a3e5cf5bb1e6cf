// Stand-in for the Unity engine (UnityEngine): a plain renderer that prints the active object tree as text.
using System.Globalization;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>The active objects as indented text (two spaces a level): each object's name, then its shown parts:
        /// Text "its text", Button [button], Toggle [x] or [ ], Slider &lt;value min..max&gt;, InputField input "its text",
        /// Image with a sprite image:name, CanvasGroup with alpha 0 (hidden). Inactive objects and disabled components are left out.</summary>
        public static string RenderScreen()
        {
            StringBuilder builder = new StringBuilder();
            foreach (GameObject root in RootObjects())
            {
                Render(root, 0, builder);
            }
            return builder.ToString();
        }

        private static void Render(GameObject go, int depth, StringBuilder builder)
        {
            if (go.IsDestroyed || !go.activeSelf)
            {
                return;
            }
            builder.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.ComponentList)
            {
                if (c.IsDestroyed || (c is Behaviour b && !b.enabled))
                {
                    continue;
                }
                string part = Describe(c);
                if (part != null)
                {
                    builder.Append(' ').Append(part);
                }
            }
            builder.Append('\n');
            foreach (Transform child in go.transform.ChildList)
            {
                Render(child.gameObject, depth + 1, builder);
            }
        }

        private static string Describe(Component c)
        {
            switch (c)
            {
                case Text text:
                    return Quote(text.text);
                case Button _:
                    return "[button]";
                case Toggle toggle:
                    return toggle.isOn ? "[x]" : "[ ]";
                case Slider slider:
                    return "<" + Number(slider.value) + " " + Number(slider.minValue) + ".." + Number(slider.maxValue) + ">";
                case InputField input:
                    return "input " + Quote(input.text);
                case Image image:
                    return image.sprite != null ? "image:" + image.sprite.name : null;
                case CanvasGroup group:
                    return group.alpha <= 0f ? "(hidden)" : null;
                default:
                    return null;
            }
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";
        }

        private static string Number(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
