/*
 * Keeps player profiles by user id and tracks which are still loading from the AWS backend. The
 * constructor reads the local profile from disk. Log-in registers it under the game user id and
 * loads everything, and log-out drops it. GetOrLoadProfile creates and loads other users' profiles
 * on demand. Ids wait in _toLoadProfile until the profile's load callback removes them and
 * forwards the result to me_onFinishLoadingEachProfile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Fenrivel.Online;
using Fenrivel.Utility;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.AWS;

namespace Fenrivel.BikePlayer.Profile
{
	public class ProfileManager{
		
		Dictionary<string, PlayerProfile> _profileDict;
		Action<string> _onFinishLoadAllProfile;
		Dictionary<string, OnFinishLoadProfileAWS> _callBackDict;
		
		HashSet<string> _toLoadProfile;
		PlayerVirtualMoney _appVirtualMoney;
		
		GameOnlineManager _gameOnlineManager;
		AWSElasticBeanStalk _awsElasticBeanstalk;
		
		MonoCallback _monoCallback;
		

		PlayerProfile _localProfile;
		public PlayerProfile m_ownerProfile{
			get
			{
				return _localProfile;
			}
			
		}
		
		public ProfileManager(PlayerVirtualMoney appVirutalmoney,PurchaseSerializeInfo purchaseSerializeInfo,  GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanStalk, MonoCallback monoCallback){
			_appVirtualMoney = appVirutalmoney;
			
			_gameOnlineManager = gameOnlineManager;
			_awsElasticBeanstalk = awsElasticBeanStalk;
			
			_gameOnlineManager.me_onFinishedGameLogIn += OnFinishedGameLogIn;
			_gameOnlineManager.me_onFinishedGameLogOut += OnFinishedGameLogOut;
			
			string localProfileSavePath = PlayerProfile.GetLocalProfileSavePath();
			
			
			_localProfile = PlayerProfile.Deserialize(localProfileSavePath, _appVirtualMoney, purchaseSerializeInfo, awsElasticBeanStalk, _gameOnlineManager);
			
			_toLoadProfile = new HashSet<string>();
				
			_profileDict = new Dictionary<string, PlayerProfile>();
		}
		
		public event OnFinishLoadProfileAWS me_onFinishLoadingEachProfile;
	
		public bool m_isThereAnyProfileLoading{
			get{
				return (_toLoadProfile.Count > 0);
			}
		}
		void OnFinishLoadProfile(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile){
			
			
			// Clears the pending mark, so m_isThereAnyProfileLoading turns false once every id has
			// reported.
			_toLoadProfile.Remove(playerProfile.m_userID);
			
			
			if(me_onFinishLoadingEachProfile != null){
				me_onFinishLoadingEachProfile(error, dataStatus, loadingStatus, playerProfile);
			}
		}

		void OnFinishedGameLogIn() {
			// Whichever user logs in, the entry points at the single local profile read in the
			// constructor.
			if (_profileDict.ContainsKey(_gameOnlineManager.m_gameUserID))
			{
				_profileDict[_gameOnlineManager.m_gameUserID] = _localProfile;
			}
			else
			{
				_profileDict.Add(_gameOnlineManager.m_gameUserID, _localProfile);
			}			
			
			// This handler is removed before it is added, so repeated log-ins attach it only once.
			_localProfile.me_onFinishLoadProfileAWS -= this.OnFinishLoadProfile;
			_localProfile.me_onFinishLoadProfileAWS += this.OnFinishLoadProfile;
			_localProfile.LoadProfileFromAWS(_gameOnlineManager.m_gameUserID, EProfileAWSDataFlag.ALL, true);

			_toLoadProfile.Add(_gameOnlineManager.m_gameUserID);
		
		}
		
		void OnFinishedGameLogOut() {
			if(_localProfile != null && _localProfile.m_userID != null){					
				_toLoadProfile.Remove(_localProfile.m_userID);
				_profileDict.Remove(_localProfile.m_userID);
				_localProfile.UnloadProfileFromAWS();
		    } 
		}
		
		public PlayerProfile GetOrLoadProfile(string userId, EProfileAWSDataFlag dataFlag, int scheduleTimeLength)
		{
			PlayerProfile playerProfile;
			if(_profileDict.TryGetValue(userId, out playerProfile)){
				// Reloads when none of the requested data bits are loaded, or when their last load
				// is older than scheduleTimeLength seconds (for example, loaded 90 s ago with a
				// limit of 60).
				if(((playerProfile.m_awsDataStatus & dataFlag) == 0) ||(DateTime.Now - playerProfile.GetLoadTimestamp(dataFlag)).TotalSeconds > scheduleTimeLength){
					_toLoadProfile.Add(userId);
					playerProfile.LoadProfileFromAWS(userId, dataFlag, false);
				}
				
			}else if(_gameOnlineManager.m_logInCompleted){
				playerProfile = new PlayerProfile(null, new PlayerVirtualMoney(0,0), new PurchaseSerializeInfo(), _awsElasticBeanstalk, _gameOnlineManager);
				
				_toLoadProfile.Add(userId);
				playerProfile.LoadProfileFromAWS(userId, dataFlag, false);
				playerProfile.me_onFinishLoadProfileAWS += this.OnFinishLoadProfile;
				
				_profileDict.Add(userId, playerProfile);
			}
			
			return playerProfile;
		}
		
		public bool IsProfileDataReady(string userId, EProfileAWSDataFlag dataFlag)
		{
			PlayerProfile playerProfile;
			if(_profileDict.TryGetValue(userId, out playerProfile)){
				// Any single bit of dataFlag counts, so asking for several kinds returns true when
				// only one is loaded.
				return (playerProfile.m_awsDataStatus & dataFlag) > 0;
			}
			return false;
		}
		
		public void UnloadProfile(string userId)
		{
			if(_profileDict.ContainsKey(userId)){	
				_profileDict[userId].UnloadProfileFromAWS();
				// The logged-in user's entry is the local profile, so it keeps its load handler.
				if(_gameOnlineManager.m_gameUserID != userId){
					_profileDict[userId].me_onFinishLoadProfileAWS -= this.OnFinishLoadProfile;
				}
				
				_profileDict.Remove(userId);
				_toLoadProfile.Remove(userId);
			}			
		}
	}

}
