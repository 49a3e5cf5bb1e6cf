using System;
using System.Collections;
using System.IO;
using JsonFx.Json;
using UnityEngine;
using Assets.Scripts.Business.Authentication;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Models.Configuration;
using Assets.Scripts.Models.Playback;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// The application's state: the configuration and the user settings, kept in JSON files under
    /// the persistent data path, and the session's state (behaviour, authentication, collection).
    /// </summary>
    public class ValvatroBusiness
    {
        public const string ConfigurationFileName = "Configuration.json";
        public const string SettingsFileName = "Settings.json";

        /// <summary>
        /// Folder under the persistent data path that holds downloaded files; emptied at start.
        /// </summary>
        public const string DownloadCacheFolderName = "DownloadCache";

        private static ValvatroBusiness _instance;

        private ValvatroBusiness()
        {
            Configuration = Load<ValvatroConfiguration>(ConfigurationFileName) ?? new ValvatroConfiguration();
            Settings = Load<UserSettings>(SettingsFileName) ?? new UserSettings();
            // The settings' languages are the one the user chose.
            Settings.Language = Settings.InterfaceLanguage = Configuration.LastCultureUsed;
        }

        /// <summary>
        /// Created on first use, from the files.
        /// </summary>
        public static ValvatroBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ValvatroBusiness();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Identifier of this device, the same at every start.
        /// </summary>
        public static string GetDeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// Drops the current state: the next use reloads the configuration and settings files.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Tells why the cloud did not answer: no network on the player, or the cloud out of reach.
        /// </summary>
        public IEnumerator CheckConnection(Action<TimeoutTypes> onResult)
        {
            onResult(Application.internetReachability == NetworkReachability.NotReachable ? TimeoutTypes.NoInternet : TimeoutTypes.NoCloud);
            yield break;
        }

        /// <summary>
        /// Deletes the files left in the download cache folder.
        /// </summary>
        public IEnumerator ClearDownloadCacheCoroutine()
        {
            string folder = Path.Combine(BusinessPath.ValvatroPersistentDataPath, DownloadCacheFolderName);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException e)
                    {
                        Debug.LogWarning("Cannot delete " + file + ": " + e.Message);
                    }
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Downloads the picture of a hash from the media server at the given size and hands it on
        /// as a sprite, or null when there is none. The last flag is passed as false by its only
        /// caller and asks for nothing more.
        /// </summary>
        public IEnumerator GetSprite(string hash, PictureTypeEnum pictureType, int width, int height, Action<Sprite> onResult, bool flag)
        {
            Sprite sprite = null;
            if (!string.IsNullOrEmpty(hash))
            {
                var url = $"http://{Configuration.Ip}:{Configuration.Port}/Picture?hash={Uri.EscapeDataString(hash)}" +
                          $"&type={pictureType}&width={width}&height={height}";
                byte[] data = null;
                yield return Controllers.Downloads.ValvatroPictureDownloadManager.Instance.Download(url, result => { data = result; });

                var texture = new Texture2D(2, 2);
                if (data != null && texture.LoadImage(data))
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }

            onResult?.Invoke(sprite);
        }

        public void SaveConfiguration()
        {
            Save(ConfigurationFileName, Configuration);
        }

        /// <summary>
        /// Writes the user settings to their file.
        /// </summary>
        public void SaveSettings()
        {
            Save(SettingsFileName, Settings);
        }

        /// <summary>
        /// Saves the licence that the cloud granted, so that it is read back at the next start.
        /// </summary>
        public void SaveDeviceLicence(DeviceLicence licence)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, DeviceLicenceFileName), JsonWriter.Serialize(licence));
        }

        private static T Load<T>(string fileName) where T : class
        {
            string file = Path.Combine(BusinessPath.ValvatroPersistentDataPath, fileName);
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                return JsonReader.Deserialize<T>(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot read " + file + ": " + e.Message);
                return null;
            }
        }

        private static void Save(string fileName, object value)
        {
            Directory.CreateDirectory(BusinessPath.ValvatroPersistentDataPath);
            File.WriteAllText(Path.Combine(BusinessPath.ValvatroPersistentDataPath, fileName), JsonWriter.Serialize(value));
        }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public ValvatroConfiguration Configuration { get; set; }

        /// <summary>
        /// What the user may do; an integrator (no administrator rights, not read-only) until told otherwise.
        /// </summary>
        public ValvatroBehaviourModeEnum CurrentBehaviour { get; set; } = ValvatroBehaviourModeEnum.Integrator;

        private const string DeviceLicenceFileName = "DeviceLicence.json";

        /// <summary>
        /// The saved licence, or null when none was saved or the file cannot be read.
        /// </summary>
        public DeviceLicence DeviceLicenceFile
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, DeviceLicenceFileName);
                try
                {
                    return File.Exists(path) ? JsonReader.Deserialize<DeviceLicence>(File.ReadAllText(path)) : null;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Unreadable device licence: " + e.Message);
                    return null;
                }
            }
        }

        public bool IsAdminUser { get; set; }

        public bool IsCurrentUserAdminOrTester { get; set; }

        public bool IsCurrentUserInTrialMode { get; set; }

        /// <summary>
        /// True when a licence was saved for this device and has not expired.
        /// </summary>
        public bool IsLicenceValid
        {
            get
            {
                DeviceLicence licence = DeviceLicenceFile;
                return licence != null && licence.DeviceId == GetDeviceId() && licence.ExpirationDate.ToUniversalTime() > DateTime.UtcNow;
            }
        }

        /// <summary>
        /// True when the program runs against the maker's cloud rather than a media server of the
        /// user's network (the server then has no folders of its own to browse).
        /// </summary>
        public bool IsValvatroCloud { get; set; }

        public PlayType PlayType { get; set; }

        public UserSettings Settings { get; set; }
    }
}
