using Assets.Scripts.Business;

namespace Assets.Scripts.Helpers.UpdateHelpers
{
    /// <summary>
    /// Versions and package of the Valvatro service on the update channel.
    /// </summary>
    public class ValvatroServiceUpdateHelper : UpdateHelper
    {
        public override string PackageName
        {
            get { return AppPackages.Service; }
        }
    }
}
