/*
 * Base behaviour for form element views: it holds the UiElement model and writes its caption into
 * the optional Caption text. Subclasses override Init and expose their main Selectable, which is
 * null here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class ElementComponent : MonoBehaviour
    {
        public UiElement UiElement { get; set; }
        
        public Text Caption;

        public virtual Selectable MainSelectable => null;

        void Start() { }

        void Update() { }

        public virtual void Init()
        {
            if (UiElement == null)
            {
                return;
            }

            if (Caption != null)
            {
                Caption.text = UiElement.Caption;
            }
        }
    }
}
