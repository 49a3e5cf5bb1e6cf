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

        public IEnumerator CheckConnection(Action<TimeoutTypes> onResult)
        {
            throw new NotImplementedException();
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

        public IEnumerator GetSprite(string hash, PictureTypeEnum pictureType, int width, int height, Action<Sprite> onResult, bool flag)
        {
            throw new NotImplementedException();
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

        public void SaveDeviceLicence(DeviceLicence licence)
        {
            throw new NotImplementedException();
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

        public DeviceLicence DeviceLicenceFile { get; set; }

        public bool IsAdminUser { get; set; }

        public bool IsCurrentUserAdminOrTester { get; set; }

        public bool IsCurrentUserInTrialMode { get; set; }

        public bool IsLicenceValid { get; set; }

        /// <summary>
        /// True when the program runs against the maker's cloud rather than a media server of the
        /// user's network (the server then has no folders of its own to browse).
        /// </summary>
        public bool IsValvatroCloud { get; set; }

        public PlayType PlayType { get; set; }

        public UserSettings Settings { get; set; }
    }
}
