using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.NavigationHelpers;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models.MenuBar;
using UnityEngine;
using UnityEngine.UI;
using Button = Valvatro.Api.Common.Button;

namespace Assets.Scripts.Components.Synopsis
{
    /// <summary>
    /// The synopsis of a media ("ContextualViews/Synopsis/Synopsis"): its title, its release year
    /// and duration, and the launcher that plays it. While it is open the bar works on the media in
    /// its synopsis; back closes it and gives the bar back to the menu.
    /// </summary>
    public class SynopsisComponent : MonoBehaviour
    {
        private Text _title;
        private ReleaseYearAndDurationComponent _releaseYearAndDuration;

        /// <summary>
        /// The launcher as the view holds it, inactive: each play starts a copy of it.
        /// </summary>
        public SynopsisVideoLauncherComponent Launcher { get; private set; }

        /// <summary>
        /// Builds the view's widgets and wires its components as its prefab does.
        /// </summary>
        void Awake()
        {
            gameObject.AddComponent<Canvas>();
            gameObject.AddComponent<CanvasGroup>();
            _title = GUIHelper.AddText(transform, "Title", null);
            _releaseYearAndDuration = GUIHelper.AddChild(transform, "ReleaseYearAndDuration").AddComponent<ReleaseYearAndDurationComponent>();
            Transform parent = _releaseYearAndDuration.transform;
            ReleaseYearComponent releaseYear = GUIHelper.AddChild(parent, "ReleaseYear").AddComponent<ReleaseYearComponent>();
            GUIHelper.Wire(releaseYear, "_value", releaseYear.gameObject.AddComponent<Text>());
            GUIHelper.Wire(_releaseYearAndDuration, "_releaseYear", releaseYear);
            GUIHelper.Wire(_releaseYearAndDuration, "_separator", GUIHelper.AddText(parent, "Separator", "·").gameObject);
            DurationComponent duration = GUIHelper.AddChild(parent, "Duration").AddComponent<DurationComponent>();
            GUIHelper.Wire(duration, "_value", duration.gameObject.AddComponent<Text>());
            GUIHelper.Wire(_releaseYearAndDuration, "_duration", duration);
            GameObject launcher = GUIHelper.AddChild(transform, "SynopsisVideoLauncher");
            launcher.SetActive(false);
            launcher.AddComponent<ViewComponent>();
            Launcher = launcher.AddComponent<SynopsisVideoLauncherComponent>();
            GetComponent<ViewComponent>().OnCancel.AddListener(MenuManagerComponent.Instance.FadeInLastMenu);
        }

        /// <summary>
        /// Shows the media of the button and makes it the bar's context, in its synopsis.
        /// </summary>
        public void Show(Button button)
        {
            _title.text = button.Text;
            _releaseYearAndDuration.SetValues(button.ReleaseDate, button.Duration);
            RootController.Instance.MenuBar.Context = new MenuBarContext { Source = button, IsSynopsis = true };
        }
    }
}
