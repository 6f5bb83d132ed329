using Fenrivel.Config;
using ChartboostSDK;
using UnityEngine;

namespace Fenrivel.AdNetwork
{
	/// <summary>
	/// Monobehaviour for Chartboost.
	/// </summary>
	public class MTBChartboost : MonoBehaviour
	{

		// Use this for initialization
		void Awake()
		{
            // Runs in Awake so the app ID and signature are set before Chartboost starts in this
            // scene.
            ChartboostConfig config = Factory.ApplicationFactory.GetChartboostConfig();
            CBSettings.setAppId(config.GetAppID(), config.GetAppSignature());
		}
	}
}
