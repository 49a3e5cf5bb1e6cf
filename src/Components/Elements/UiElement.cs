/*
 * Base model for generated UI elements: id, type, caption, icon, an optional click action, and a
 * visibility check that defaults to always visible.
 */
using System;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Elements
{
    public class UiElement
    {
        public Action OnClickAction;

        public Func<bool> IsVisible = () => true;

        public string ID { get; set; }

        public UiElementTypes Type { get; set; }

        public string Caption { get; set; }

        public string Icon{ get; set; }
    }
}          
