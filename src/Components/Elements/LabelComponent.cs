/*
 * Writes the UiElement's caption into the label text a single time at Start, and does nothing when
 * no UiElement has been assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class LabelComponent : MonoBehaviour
    {
        public UiElement UiElement { get; set; }

        public Text Caption;

        void Start()
        {
            if (UiElement == null)
            {
                return;
            }

            Caption.text = UiElement.Caption;
        }

        void Update()
        {
        }
    }
}
