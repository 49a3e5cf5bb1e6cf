using System.Collections.Generic;
using Assets.Scripts.Components.NavigationHelpers;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Keeps the open views in the order they were opened; the last one is the current view.
    /// </summary>
    public class NavigationController
    {
        private static readonly NavigationController _instance = new NavigationController();
        private readonly List<ViewComponent> _views = new List<ViewComponent>();

        public static NavigationController Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The view that has the focus, or null.
        /// </summary>
        public ViewComponent CurrentView
        {
            get
            {
                _views.RemoveAll(v => v == null);
                return _views.Count == 0 ? null : _views[_views.Count - 1];
            }
        }

        public bool IsCurrentViewForbidsScreenSaver()
        {
            ViewComponent view = CurrentView;
            return view != null && view.ForbidScreenSaver;
        }

        internal void Open(ViewComponent view)
        {
            _views.Remove(view);
            _views.Add(view);
        }

        internal void Close(ViewComponent view)
        {
            _views.Remove(view);
        }
    }
}
