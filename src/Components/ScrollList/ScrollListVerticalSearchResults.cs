using System;
using Assets.Scripts.Components.Search;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Components.Menu;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListVerticalSearchResults : MonoBehaviour
    {
        public void ChangeEntranceTriggerNavigation(NavDirection navDirection, Selectable selectable)
        {
            throw new NotImplementedException();
        }

        public void Init(GameObject elementPrefab, SearchMenuComponent parent)
        {
            throw new NotImplementedException();
        }

        public void Replace(VerticalSearchResultModel[] results)
        {
            throw new NotImplementedException();
        }

        public Selectable EntranceListTrigger { get; set; }
    }
}
