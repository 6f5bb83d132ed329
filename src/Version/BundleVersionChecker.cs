using UnityEngine;
using Fenrivel.Config;
using Fenrivel.Factory;

namespace Fenrivel.Version
{
    /// <summary>
    /// Scene object (tagged TAG) that compares this build's bundle version with the latest one,
    /// the text file LATEST_VERSION_FILE in the asset-server bucket. Versions are whole numbers.
    /// </summary>
    public class BundleVersionChecker : MonoBehaviour
    {
        public const string TAG = "BundleVersionChecker";
        private const string LATEST_VERSION_FILE = "bundleVersion.txt";

        public string m_currentVersion { get; private set; }
        public string m_lastestVersion { get; private set; }

        private void Start()
        {
            m_currentVersion = BundleVersion.LoadBundleVersionFromResources().m_version;
            AssetOnServerConfig config = ApplicationFactory.GetAssetOnServerConfig();
            ApplicationFactory.GetAWSS3().Load(config.m_awsS3Region, config.m_awsS3BucketName, LATEST_VERSION_FILE, www =>
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    m_lastestVersion = www.text.Trim();
                }
            }, true);
        }

        /// <summary>
        /// CANNOT_DETERMINE until the latest version has loaded (or when it failed to).
        /// </summary>
        public EVersionCheck CheckNewVersion()
        {
            int current;
            int latest;
            if (!int.TryParse(m_currentVersion, out current) || !int.TryParse(m_lastestVersion, out latest))
            {
                return EVersionCheck.CANNOT_DETERMINE;
            }
            return latest > current ? EVersionCheck.NEW_VERSION_IS_AVAILABLE : EVersionCheck.CURRENT_VERSION_IS_LASTEST;
        }
    }
}
