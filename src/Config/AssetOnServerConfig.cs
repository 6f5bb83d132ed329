using System;

namespace Fenrivel.Config
{
	/// <summary>
	/// Where the downloadable assets and the server status file sit on S3.
	/// </summary>
	[Serializable]
	public class AssetOnServerConfig
	{
		public string m_awsS3Region;
		public string m_awsS3BucketName;
		public string m_statusFilePath;
	}
}
