using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Components.Menu
{
    public class BaseMenuComponent : MonoBehaviour
    {
        public IEnumerator AskToRefreshButtonCoroutine(Valvatro.Api.Common.Button button)
        {
            throw new NotImplementedException();
        }

        public void AskToRefreshSortBar()
        {
            throw new NotImplementedException();
        }

        public bool CanFilterButtons { get; set; }

        public bool CanOrderButtons { get; set; }

        public Valvatro.Api.Common.Menu MenuModel { get; set; }

        public string SortMethod { get; set; }
    }
}
