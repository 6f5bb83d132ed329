using UnityEngine;

namespace Fenrivel.Config
{
	/// <summary>
	/// Settings of the servers, ad networks and review prompt the game uses.
	/// </summary>
	public class GameConfig : ScriptableObject
	{
		public string m_versionName;
		public AWSConfig m_awsConfig;
		public AssetOnServerConfig m_assetOnServerConfig;
		public GameReviewConfig m_gameReviewConfig;
		public AdmobConfig m_adMobConfig;
		public UnityAdConfig m_unityAdConfig;
		public ChartboostConfig m_chartboostConfig;
		public AdcolonyConfig m_adColonyConfig;
	}
}
