using UnityEngine;

namespace Assets.Scripts.Components.FolderMobile
{
    public class FolderSelectComponent : MonoBehaviour
    {
        /// <summary>
        /// Name of the root entry that lists the player's own drives.
        /// </summary>
        public static string LocalDrives
        {
            get { return LocalizationComponent.TranslateText("FolderSelect.LocalDrives"); }
        }

        /// <summary>
        /// Name of the root entry that lists the players sharing folders on the network.
        /// </summary>
        public static string ValvatroShareDrives
        {
            get { return LocalizationComponent.TranslateText("FolderSelect.ValvatroShareDrives"); }
        }
    }
}
