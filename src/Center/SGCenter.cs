using System;
using UnityEngine;

namespace DalriVex.Center
{
    /// <summary>
    /// The platform services' settings. The public key and the app ids are placeholders, like
    /// the project's YOUR_PHOTON_APP_ID, to be filled in for a release build.
    /// </summary>
    public class SGCenter : MonoBehaviour
    {
        public static SGCenter instance;

        [Serializable]
        public class NotificationSettings
        {
            public string oneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
            public string googleProjectId = "YOUR_GOOGLE_PROJECT_ID";
        }

        [Serializable]
        public class StoreServicesSettings
        {
            public bool autoConnect = true;
        }

        [Serializable]
        public class IAPSettings
        {
            public string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
            public string[] products = { "gold_chest", "equip_pack" };
        }

        public NotificationSettings notificationSettings = new NotificationSettings();
        public StoreServicesSettings storeServicesSettings = new StoreServicesSettings();
        public IAPSettings iapSettings = new IAPSettings();

        private void Awake()
        {
            instance = this;
        }
    }

    public class Snapshot
    {
        public Snapshot(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public static class PEMKeyLoader
    {
        /// <summary>
        /// A base64 SubjectPublicKeyInfo as an RSA provider.
        /// </summary>
        public static System.Security.Cryptography.RSACryptoServiceProvider CryptoServiceProviderFromPublicKeyInfo(string publicKeyInfo)
        {
            var provider = new System.Security.Cryptography.RSACryptoServiceProvider();
            provider.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyInfo), out _);
            return provider;
        }
    }
}
