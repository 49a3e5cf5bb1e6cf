using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// The view of a menu's button: the focus moving onto it (the event system's selection) is
    /// told to its menu.
    /// </summary>
    public class MenuButtonComponent : MonoBehaviour, ISelectHandler
    {
        public Action OnSelected { get; set; }

        public void OnSelect(BaseEventData eventData)
        {
            OnSelected();
        }
    }
}
