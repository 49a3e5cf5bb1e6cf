/*
 * Holds one category of search results: an identifier, the buttons it lists, its search type and
 * whether it covers people.
 */
namespace Assets.Scripts.Components.Search
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Models.Buttons;
    using Valvatro.Api.Common;
    using System;
    using System.Collections.Generic;

    public class SearchCategorieResult
    {
        public Guid id { get; set; }
        public List<Valvatro.Api.Common.Button> Buttons { get; set; }
        public SearchType Type { get; set; }
        public bool IsPersonResult { get; set; }
    }
}
