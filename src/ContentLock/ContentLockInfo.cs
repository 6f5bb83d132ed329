using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.ContentLock
{
	/// <summary>
	/// Asset naming what unlocks a piece of content: the lock type and the value to reach.
	/// </summary>
	public class ContentLockInfo : ScriptableObject
	{
		public EContentLockType m_lockType = EContentLockType.ECLT_NONE;
		public int m_unlockValue;

		/// <summary>
		/// Checked against the local profile's level and play count.
		/// </summary>
		public bool IsStillLocked()
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			return IsStillLocked(profile.m_currentLevel, profile.m_playCount);
		}

		/// <summary>
		/// Only level and play-count locks can open here; ECLT_NONE never locks and any other type
		/// stays locked.
		/// </summary>
		public bool IsStillLocked(int level, int playCount)
		{
			switch (m_lockType)
			{
				case EContentLockType.ECLT_NONE:
					return false;
				case EContentLockType.ECLT_LEVEL:
					return level < m_unlockValue;
				case EContentLockType.ECLT_PLAY_COUNT:
					return playCount < m_unlockValue;
			}
			return true;
		}

		public string GetLockTypeInfo()
		{
			return m_lockType + " " + m_unlockValue;
		}
	}
}
