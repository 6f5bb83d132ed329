using System;
using UnityEngine;

namespace Fenrivel.Config
{
	/// <summary>
	/// When the rate-the-app popup shows (play seconds counted in the playing scenes) and where
	/// the review opens.
	/// </summary>
	[Serializable]
	public class GameReviewConfig
	{
		public string[] m_playingScenes;
		public string m_showingReviewPopupScene;
		public float m_playTimeSecondCondition;
		public MonoBehaviour m_popupPref;
		public string m_andoridMarketLink;
		public string m_androidHttpLink;
	}
}
