/*
 * Holds the AdMob banner and interstitial ad unit ids.
 */
using System;

namespace Fenrivel.Config
{
	[Serializable]
	public class AdmobConfig
	{
		public string m_bannerAdID;
		public string m_adMobInterstitial;
	}
}
