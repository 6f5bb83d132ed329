/*
 * Holds the Unity Ads game id and a test-mode switch.
 */
using System;

namespace Fenrivel.Config
{
	[Serializable]
	public class UnityAdConfig
	{
		public string m_gameID;
		public bool m_testMode;
	}
}
