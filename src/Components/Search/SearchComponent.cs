namespace Assets.Scripts.Components.Search
{
    using Assets.Scripts.Components.NavigationHelpers;
    using Assets.Scripts.Controllers;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class SearchComponent : MonoBehaviour
    {
        public InputField SearchInput;

        // Use this for initialization
        void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so the static event never keeps a
            // destroyed component alive.
            InputsController.OnSubmit += OnSubmitPerformed;
        }

        void OnDestroy()
        {
            InputsController.OnSubmit -= OnSubmitPerformed;
        }

        /// <summary>
        /// Submit events are received but do nothing here.
        /// </summary>
        void OnSubmitPerformed(ViewComponent viewComponentSource)
        {
        }

        /// <summary>
        /// Returns an empty string when no input is assigned.
        /// </summary>
        public string value{get{return SearchInput != null ? SearchInput.text : "";}}

        /// <summary>
        /// Say is player is typing in the search bar to avoid conflicts directionnal controls, keywords controls, etc.
        /// </summary>
        /// <returns>Boolean value saying if the user is typing in the search bar</returns>
        public bool IsUserTypingOnSearchField()
        {
            // Compares the selected object with the search field, but SearchInput must be assigned
            // or this throws.
            return EventSystem.current.currentSelectedGameObject == SearchInput.gameObject;
        }
    }
}
