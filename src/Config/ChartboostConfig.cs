/*
 * Holds one Chartboost app id and signature pair per store. On an iPhone player the getters return
 * the iOS pair; on every other platform, editor included, they return the Android pair.
 */
using System;
using UnityEngine;

namespace Fenrivel.Config
{
	/// <summary>
	/// Chartboost app ids, one pair per store.
	/// </summary>
	[Serializable]
	public class ChartboostConfig
	{
		[SerializeField] private string _androidAppID;
		[SerializeField] private string _androidAppSignature;
		[SerializeField] private string _iosAppID;
		[SerializeField] private string _iosAppSignature;

		public string GetAppID()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? _iosAppID : _androidAppID;
		}

		public string GetAppSignature()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? _iosAppSignature : _androidAppSignature;
		}
	}
}
