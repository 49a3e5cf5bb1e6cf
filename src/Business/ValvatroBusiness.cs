using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;
using Assets.Scripts.Business.Authentication;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Models.Configuration;
using Assets.Scripts.Models.Playback;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business
{
    public class ValvatroBusiness
    {
        public static string GetDeviceId()
        {
            throw new NotImplementedException();
        }

        public static void Reset()
        {
            throw new NotImplementedException();
        }

        public static ValvatroBusiness Instance { get; private set; }

        /// <summary>
        /// Tells why the cloud did not answer: no network on the player, or the cloud out of reach.
        /// </summary>
        public IEnumerator CheckConnection(Action<TimeoutTypes> onResult)
        {
            onResult(Application.internetReachability == NetworkReachability.NotReachable ? TimeoutTypes.NoInternet : TimeoutTypes.NoCloud);
            yield break;
        }

        public IEnumerator ClearDownloadCacheCoroutine()
        {
            throw new NotImplementedException();
        }

        public IEnumerator GetSprite(string hash, PictureTypeEnum pictureType, int width, int height, Action<Sprite> onResult, bool flag)
        {
            throw new NotImplementedException();
        }

        public void SaveConfiguration()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the licence that the cloud granted, so that it is read back at the next start.
        /// </summary>
        public void SaveDeviceLicence(DeviceLicence licence)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, DeviceLicenceFileName), JsonWriter.Serialize(licence));
        }

        public Guid AuthKey { get; set; }

        public string Collection { get; set; }

        public ValvatroConfiguration Configuration { get; set; }

        public ValvatroBehaviourModeEnum CurrentBehaviour { get; set; }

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
        /// Public key of the cloud, whose signature every licence it grants carries.
        /// </summary>
        private const string CloudPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAraKvA0OQSrn28zzMxc1qm3zhaL062TzakGiLtk/OIxTQawtx63l2D6acVMEkCYk4kLot5dRnbt4X70Epeu+SEDC6yWyYxM+YtdmTh8XkEA0Ubdfz2/TABwNVG8OCg1pcwLCViyzeyn8KDDKjxpPRlNXoEivfCXJ0Zz/oA1EtzvwMm0inf5qnvbZStIQvQ0f1YkvnmVsA9eQbQA1RzBRHJC7P8oNZrekwF2I+9tBuMTdj17cqHh6aScRISuLjggjare4ukMFHxuYdp9qNy6rYk32h8mv5JcsyqHcRK0jdRFA7R9VycYSq7Sner8NbR/TNIGmZP0oC6Cfe+2SNhRyE/wIDAQAB";

        /// <summary>
        /// True when the saved licence is for this device, has not expired, and carries the cloud's
        /// signature of its content.
        /// </summary>
        public bool IsLicenceValid
        {
            get
            {
                DeviceLicence licence = DeviceLicenceFile;
                if (licence == null || licence.DeviceId != GetDeviceId() || licence.ExpirationDate.ToUniversalTime() <= DateTime.UtcNow || string.IsNullOrEmpty(licence.Signature))
                {
                    return false;
                }
                string signed = string.Join("|", licence.UserId, licence.Email, licence.Token, licence.DeviceId, licence.ExpirationDate.ToString("o", CultureInfo.InvariantCulture));
                try
                {
                    using (RSA rsa = RSA.Create())
                    {
                        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(CloudPublicKey), out _);
                        return rsa.VerifyData(Encoding.UTF8.GetBytes(signed), Convert.FromBase64String(licence.Signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    }
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        public bool IsValvatroCloud { get; set; }

        public PlayType PlayType { get; set; }

        public UserSettings Settings { get; set; }
    }
}
