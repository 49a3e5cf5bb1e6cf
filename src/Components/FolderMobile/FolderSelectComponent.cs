using UnityEngine;

namespace Assets.Scripts.Components.FolderMobile
{
    public class FolderSelectComponent : MonoBehaviour
    {
        public static string LocalDrives { get; set; }

        public static string ValvatroShareDrives { get; set; }
    }
}
