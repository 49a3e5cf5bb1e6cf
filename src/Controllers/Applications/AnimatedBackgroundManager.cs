namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The animated backgrounds of the synopses: played by the controller's background manager, and
    /// switched on or off from the bar.
    /// </summary>
    public class AnimatedBackgroundManager
    {
        private readonly ValvatroController _controller;

        public AnimatedBackgroundManager(ValvatroController controller)
        {
            _controller = controller;
        }

        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// True when the application has a background manager to play them.
        /// </summary>
        public bool IsAnimatedBackgroundsAvailable()
        {
            return _controller != null && _controller.BackgroundManager != null;
        }
    }
}
