using System;
using System.Linq;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Components.Search;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components.Menu
{
    /// <summary>
    /// A menu of search results: the query field above the list of the buttons found, made of the
    /// search views as their prefab holds them; its media buttons give the bar the search context.
    /// </summary>
    public class SearchMenuComponent : BaseMenuComponent
    {
        public SearchComponent Query { get; private set; }

        public VerticalSearchResultsComponent Results { get; private set; }

        void Awake()
        {
            Query = GUIHelper.AddChild(transform, "Search").AddComponent<SearchComponent>();
            Query.SearchInput = GUIHelper.AddChild(Query.transform, "SearchInput").AddComponent<InputField>();
            Query.SearchInput.onEndEdit.AddListener(Search);
            Results = GUIHelper.AddChild(transform, "Results").AddComponent<VerticalSearchResultsComponent>();
            GameObject row = GUIHelper.AddChild(transform, "SearchResult");
            row.SetActive(false);
            SearchResultComponent result = row.AddComponent<SearchResultComponent>();
            result.Title = GUIHelper.AddText(row.transform, "Title", string.Empty);
            result.Poster = GUIHelper.AddChild(row.transform, "Poster").AddComponent<Image>();
            result.PosterRatioFitter = result.Poster.gameObject.AddComponent<AspectRatioFitter>();
            GUIHelper.Wire(Results, "_titleText", GUIHelper.AddText(Results.transform, "Title", LocalizationComponent.TranslateText("CrossBar.Search")));
            GUIHelper.Wire(Results, "_verticalSearchResultElementPrefab", row);
            GUIHelper.Wire(Results, "_resultsList", GUIHelper.AddChild(Results.transform, "List").AddComponent<ScrollListVerticalSearchResults>());
            Results.Init(this);
        }

        /// <summary>
        /// Shows the text in the query field and the buttons of the open menus whose text holds it,
        /// one row each, or the "no results" row.
        /// </summary>
        public void Search(string text)
        {
            Query.SearchInput.text = text;
            Results.Replace(MenuManagerComponent.Instance.Menus.Where(m => m.MenuModel != null && m.MenuModel.Buttons != null)
                .SelectMany(m => m.MenuModel.Buttons)
                .Where(b => (b.Text ?? string.Empty).IndexOf(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .GroupBy(b => b.Id).Select(g => new VerticalSearchResultModel { Name = g.First().Text, Button = g.First() }).ToList());
        }
    }
}
