// Stand-in for the player device, test-pattern area: the firmware's image viewer, which fetches the
// picture at the given address and takes the screen (Unity loses the focus until the user leaves it),
// and the free space of the internal storage, which holds the program's persistent data.
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;

namespace Device
{
    public partial class DevicePlugin
    {
        /// <summary>Size of the internal storage in bytes; the files under the persistent data path use it.</summary>
        public long StorageSize = 8L * 1024 * 1024 * 1024;

        /// <summary>Address of the picture in the viewer, null when the viewer is closed.</summary>
        public string ShownImage { get; private set; }

        /// <summary>The bytes of the picture in the viewer.</summary>
        public byte[] ShownImageData { get; private set; }

        public void ShowImage(string path)
        {
            using (var client = new HttpClient())
            {
                ShownImageData = path.StartsWith("http") ? client.GetByteArrayAsync(path).GetAwaiter().GetResult() : File.ReadAllBytes(path);
            }
            ShownImage = path;
            EngineHost.SendApplicationFocus(false);
        }

        /// <summary>
        /// The user leaves the viewer: the program gets the focus back.
        /// </summary>
        public void CloseImage()
        {
            ShownImage = null;
            ShownImageData = null;
            EngineHost.SendApplicationFocus(true);
        }

        public long GetAvailableSpace()
        {
            var data = new DirectoryInfo(Application.persistentDataPath);
            return StorageSize - (data.Exists ? data.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0);
        }
    }
}
