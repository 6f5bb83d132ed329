using UnityEngine;

namespace Fenrivel.Version
{
    /// <summary>
    /// The build's bundle version, read from the text file Resources/Version/bundleVersion.
    /// </summary>
    public class BundleVersion
    {
        public string m_version { get; private set; }

        public static BundleVersion LoadBundleVersionFromResources()
        {
            TextAsset asset = (TextAsset)Resources.Load("Version/bundleVersion", typeof(TextAsset));
            BundleVersion bundleVersion = new BundleVersion();
            bundleVersion.m_version = asset.text.Trim();
            return bundleVersion;
        }
    }
}
