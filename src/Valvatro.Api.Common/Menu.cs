using System;

namespace Valvatro.Api.Common
{
    public class Menu
    {
        public Button[] Buttons { get; set; }

        public MenuCode Code { get; set; }

        /// <summary>
        /// The favourite scenes of the menu's media.
        /// </summary>
        public FavouriteSceneButton[] FavouriteScenes { get; set; }

        public Guid Id { get; set; }

        public MenuName Name { get; set; }
    }
}
