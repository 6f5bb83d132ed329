/*
 * Asset for one trick's gesture: the sequence of point IDs, the trick it triggers, and its rank,
 * bonus, icon, price and lock data. Lock state is read from the local player profile and the two
 * content lock infos.
 */
using UnityEngine;

using Fenrivel.Trick;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.ContentLock;
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD
{
	public class GesturePattern : ScriptableObject 
	{
		public int[] 			m_patterns;
		public ETrick 			m_trick;
		public ETrickRank		m_trickRank;
		public ObjectUpgradeElement m_skillBonus;
		public Texture2D		m_icon;
		public int 				m_wrenchPriceTier;
		/// <summary>
		/// Computed from the price tier on every read.
		/// </summary>
		public uint 			m_wrenchPrice { get { return VirtualEconomicManager.GetWrenchPrice(m_wrenchPriceTier); } }
		[SerializeField]
		public ContentLockInfo m_contentLockInfo;
		[SerializeField]
		public ContentLockInfo m_hiddenLockInfo;
		[SerializeField]
		public string _descriptionKey;

		/// <summary>
		/// Records the trick as owned in the local player profile.
		/// </summary>
		public void Unlock()
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			profile.AddOwnTrick(m_trick);
		}

		/// <summary>
		/// Owned tricks and patterns with no content lock are open. With a hidden lock as well, the
		/// trick stays locked only while both locks hold, so clearing either one opens it. This
		/// overload checks the given level and play count.
		/// </summary>
		public bool isLocked(int level, int playCount)
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			if(profile.OwnThisTrick (m_trick) || m_contentLockInfo == null)
			{
					return false;
			}
			else
			{
				if(m_hiddenLockInfo != null)
				{
					return m_contentLockInfo.IsStillLocked(level, playCount) && m_hiddenLockInfo.IsStillLocked(level, playCount);
				}
				else
				{
					return m_contentLockInfo.IsStillLocked(level, playCount);
				}
			}
		}

		/// <summary>
		/// Same rule as the overload above, but uses the locks' own parameterless IsStillLocked.
		/// </summary>
		public bool isLocked()
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			if(profile.OwnThisTrick (m_trick) || m_contentLockInfo == null)
			{
				return false;
			}
			else
			{

				if(m_hiddenLockInfo != null)
				{
					return m_contentLockInfo.IsStillLocked() && m_hiddenLockInfo.IsStillLocked();
				}
				else
				{
					return m_contentLockInfo.IsStillLocked();
				}
			}
		}
	}
}
