/*
 * Wraps a titled scroll list of vertical search results. Init must run first, because it hands the
 * list its row prefab and parent menu. After that, Replace swaps in new rows, and the trigger
 * methods expose or rewire the list's entrance trigger.
 */
namespace Assets.Scripts.Components.Search
{
    using Assets.Scripts.Components.Menu;
    using Assets.Scripts.Components.ScrollList;
    using Assets.Scripts.Helpers;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LocalizationComponent = Assets.Scripts.Components.LocalizationComponent;

    public class VerticalSearchResultsComponent : MonoBehaviour
    {
#pragma warning disable 0649, 0108

        [SerializeField] Text _titleText;
        [SerializeField] GameObject _verticalSearchResultElementPrefab;
        [SerializeField] ScrollListVerticalSearchResults _resultsList;

#pragma warning restore 0649, 0108

        public void SetTitle(string text)
        {
            _titleText.text = text;
        }

        public GameObject GetEntranceListTrigger()
        {
            return _resultsList.EntranceListTrigger.gameObject;
        }

        public void Init(SearchMenuComponent parent)
        {
            _resultsList.Init(_verticalSearchResultElementPrefab, parent);
        }

        /// <summary>
        /// A null or empty list still yields one row: a translated no-results name with no button.
        /// Replace therefore never leaves the list empty.
        /// </summary>
        public void Replace(List<VerticalSearchResultModel> results)
        {
            if (results == null || !results.Any())
            {
                _resultsList.Replace(new VerticalSearchResultModel[]
                {
                    new VerticalSearchResultModel{ Name = LocalizationComponent.TranslateText("Search.NoResults") }
                });
            }
            else
            {
                _resultsList.Replace(results.ToArray());
            }
        }

        /// <summary>
        /// Passes the call through to the list, so a parent can point the entrance trigger's
        /// navigation in one direction at a given selectable.
        /// </summary>
        public void SetSpecificEntranceTriggerNavigation(NavDirection navDirection, Selectable selectable)
        {
            _resultsList.ChangeEntranceTriggerNavigation(navDirection, selectable);
        }
    }
}
