using UnityEngine;

namespace Assets.Scripts.Controllers.Downloads
{
    public class ValvatroPictureDownloadManager : MonoBehaviour
    {

    }
}
