using Assets.Scripts.Business;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// The usual menu of the library (main menu and its submenus): it orders and filters its
    /// buttons, and shows a sort bar when the user's settings ask for it.
    /// </summary>
    public class ScrollMenuComponent : BaseMenuComponent
    {
        private GameObject _sortBar;

        public override bool CanOrderButtons
        {
            get { return true; }
        }

        public override bool CanFilterButtons
        {
            get { return true; }
        }

        public override void AskToRefreshSortBar()
        {
            if (_sortBar == null)
            {
                _sortBar = new GameObject("SortBar");
                _sortBar.transform.SetParent(transform, false);
                _sortBar.AddComponent<Text>();
            }
            var settings = ValvatroBusiness.Instance == null ? null : ValvatroBusiness.Instance.Settings;
            _sortBar.SetActive(settings != null && settings.IsSortBarActivated);
            _sortBar.GetComponent<Text>().text = LocalizationComponent.TranslateText("Sort." + SortMethod);
        }
    }
}
