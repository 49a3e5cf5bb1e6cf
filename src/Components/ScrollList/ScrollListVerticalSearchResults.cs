using System.Collections.Generic;
using Assets.Scripts.Components.Search;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Menu;

namespace Assets.Scripts.Components.ScrollList
{
    /// <summary>
    /// Vertical list of search results: one row made from the element prefab per result, below a
    /// selectable through which the focus enters the list.
    /// </summary>
    public class ScrollListVerticalSearchResults : MonoBehaviour
    {
        private readonly List<GameObject> _rows = new List<GameObject>();
        private GameObject _elementPrefab;
        private SearchMenuComponent _parent;

        public Selectable EntranceListTrigger { get; set; }

        /// <summary>
        /// Keeps the row prefab and the menu holding the list, and makes the entrance trigger when
        /// none was given.
        /// </summary>
        public void Init(GameObject elementPrefab, SearchMenuComponent parent)
        {
            _elementPrefab = elementPrefab;
            _parent = parent;

            if (EntranceListTrigger == null)
            {
                var trigger = new GameObject("EntranceListTrigger");
                trigger.transform.SetParent(transform, false);
                EntranceListTrigger = trigger.AddComponent<Button>();
            }
        }

        /// <summary>
        /// Replaces every row by one row per result, showing its name (and the poster of its button);
        /// a result's button is clicked and focused through the menu, as the menu's own buttons.
        /// </summary>
        public void Replace(VerticalSearchResultModel[] results)
        {
            foreach (var row in _rows)
            {
                Destroy(row);
            }

            _rows.Clear();

            foreach (var result in results)
            {
                var row = Instantiate(_elementPrefab, transform);
                row.name = result.Name;
                var label = row.GetComponentInChildren<Text>(true);
                if (label != null)
                {
                    label.text = result.Name;
                }

                if (result.Button != null)
                {
                    var searchResult = row.GetComponent<SearchResultComponent>();
                    if (searchResult != null)
                    {
                        searchResult.Item = new Valvatro.Api.Common.SearchItem { Title = result.Name, BackgroundHash = result.Button.Icon };
                    }

                    row.AddComponent<Button>().onClick.AddListener(() => _parent.Click(result.Button));
                    row.AddComponent<MenuButtonComponent>().OnSelected = () => _parent.Select(result.Button);
                }

                row.SetActive(true);
                _rows.Add(row);
            }
        }

        /// <summary>
        /// Makes the focus go from the entrance trigger to the given selectable in that direction.
        /// </summary>
        public void ChangeEntranceTriggerNavigation(NavDirection navDirection, Selectable selectable)
        {
            var navigation = EntranceListTrigger.navigation;
            navigation.mode = Navigation.Mode.Explicit;

            switch (navDirection)
            {
                case NavDirection.Up:
                    navigation.selectOnUp = selectable;
                    break;
                case NavDirection.Down:
                    navigation.selectOnDown = selectable;
                    break;
                case NavDirection.Left:
                    navigation.selectOnLeft = selectable;
                    break;
                case NavDirection.Right:
                    navigation.selectOnRight = selectable;
                    break;
            }

            EntranceListTrigger.navigation = navigation;
        }
    }
}
