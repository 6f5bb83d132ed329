/*
 * Holds a fixed table of achievement thresholds and reports to the game service each entry whose
 * threshold a given value reaches. The constructor fills the table once. TestScore, TestDistance
 * and TestCoin each check one kind of entry against a value the caller passes.
 * TestWithLocalProfile reads owned bikes, costumes, tricks and fully upgraded bikes from the
 * factory's managers. No record is kept of earlier reports, so every call reports each met entry
 * again.
 */
using System.Collections.Generic;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.GameService
{
	public class AchievementTracker
	{
		/// <summary>
		/// Kind of value an entry's threshold is compared with; each Test method handles only some
		/// kinds.
		/// </summary>
		private enum EType
		{
			ET_SCORE,
			ET_DISTANCE,
			ET_COINS,
			ET_TRICK_COUNT,
			ET_COSTUME_COUNT,
			ET_BIKE_COUNT,
			ET_BIKE_FULL_UPGRADE,
		}
		
		/// <summary>
		/// One table row: its kind, the threshold the value must reach (compared with &gt;=), and
		/// the identifier sent when it does.
		/// </summary>
		private struct TrackerInfo
		{
			public TrackerInfo(EType type, float value, string idString)
			{
				m_type = type;
				m_value = value;
				m_id = idString;
			}
			
			public EType m_type;
			public float m_value;
			public string m_id;
			
		};
		
		public AchievementTracker()
		{
			// The order of entries only sets the order of the report calls, since each matched
			// entry is reported on its own.
			_trackerInfoList = new List<TrackerInfo>();
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 100000.0f, "com.lorroria.xcitemountainbike.001"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 500000.0f, "com.lorroria.xcitemountainbike.002"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 1000000.0f, "com.lorroria.xcitemountainbike.003"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 1000.0f, "com.lorroria.xcitemountainbike.004"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 3000.0f, "com.lorroria.xcitemountainbike.005"));
			
			// Two entries share the 3000 distance threshold, so a distance of 3000 or more reports
			// both in the same call.
			_trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 3000.0f, "com.lorroria.xcitemountainbike.006"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_COUNT, 5.0f, "com.lorroria.xcitemountainbike.007"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_FULL_UPGRADE, 1.0f, "com.lorroria.xcitemountainbike.008"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_FULL_UPGRADE, 3.0f, "com.lorroria.xcitemountainbike.009"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_COSTUME_COUNT, 5.0f, "com.lorroria.xcitemountainbike.010"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_COSTUME_COUNT, 10.0f, "com.lorroria.xcitemountainbike.011"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_TRICK_COUNT, 5.0f, "com.lorroria.xcitemountainbike.012"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_TRICK_COUNT, 10.0f, "com.lorroria.xcitemountainbike.013"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_COINS, 100.0f, "com.lorroria.xcitemountainbike.014"));
			
			_trackerInfoList.Add(new TrackerInfo(EType.ET_COINS, 500.0f, "com.lorroria.xcitemountainbike.015"));
		}
		
		/// <summary>
		/// Reports the matched bike, costume, trick and full-upgrade entries; score, distance and
		/// coin entries match no branch here. Does nothing if any of the three factory objects is
		/// null.
		/// </summary>
		public void TestWithLocalProfile()
		{
			PlayerProfile localProfile = ApplicationFactory.GetLocalPlayerProfile();
			VirtualEconomicManager virtualManager = ApplicationFactory.GetVirtualEconomicManager();
			GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
			
			if(localProfile != null && virtualManager != null && gameServiceManager != null)
			{
				int bikeCount = virtualManager.GetOwnBikeCount();
				int costumeCount = virtualManager.GetOwnCostumeCount();
				// The owned trick count plus 2 is compared: owning 3 tricks gives 5, which meets
				// the threshold of 5 but not the one of 10.
				int trickCount = localProfile.GetOwnTrickCount() + 2;
				int bikeFullUpgradeCount = virtualManager.GetFullUpgradeBikeCount();
				
				for(int i = 0 ; i < _trackerInfoList.Count ; ++i)
				{
					TrackerInfo trackerInfo = _trackerInfoList[i];
					if(trackerInfo.m_type == EType.ET_BIKE_COUNT && bikeCount >= trackerInfo.m_value)
					{
						gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
					}
					else if(trackerInfo.m_type == EType.ET_COSTUME_COUNT && costumeCount >= trackerInfo.m_value)				
					{
						gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
					}
					else if(trackerInfo.m_type == EType.ET_TRICK_COUNT && trickCount >= trackerInfo.m_value)
					{
						gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
					}
					else if(trackerInfo.m_type == EType.ET_BIKE_FULL_UPGRADE && bikeFullUpgradeCount >= trackerInfo.m_value)
					{
						gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
					}
				}
			}
		}
		
		/// <summary>
		/// Reports every distance entry at or below the given distance: 2500 meets the 1000 entry
		/// only, while 3000 meets all three.
		/// </summary>
		public void TestDistance(float distance)
		{
			for(int i = 0 ; i < _trackerInfoList.Count ; ++i)
			{
				TrackerInfo trackerInfo = _trackerInfoList[i];
				if(trackerInfo.m_type == EType.ET_DISTANCE && distance >= trackerInfo.m_value)
				{
					GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
					gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
				}
			}
		}
		
		/// <summary>
		/// A coin count from 100 to 499 reports one entry; 500 or more reports both.
		/// </summary>
		public void TestCoin(float coinCount)
		{
			for(int i = 0 ; i < _trackerInfoList.Count ; ++i)
			{
				TrackerInfo trackerInfo = _trackerInfoList[i];
				if(trackerInfo.m_type == EType.ET_COINS && coinCount >= trackerInfo.m_value)
				{
					GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
					gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
				}
			}
		}
		
		/// <summary>
		/// Same pattern for score entries: a score of 600000 reports the 100000 and 500000 entries.
		/// </summary>
		public void TestScore(float score)
		{
			for(int i = 0 ; i < _trackerInfoList.Count ; ++i)
			{
				TrackerInfo trackerInfo = _trackerInfoList[i];
				if(trackerInfo.m_type == EType.ET_SCORE && score >= trackerInfo.m_value)
				{
					GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
					gameServiceManager.ReportAchievement(trackerInfo.m_id, 1);
				}
			}
		}
		
		private List<TrackerInfo> _trackerInfoList;
	}
}
