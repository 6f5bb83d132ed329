using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Dresses a ghost rider in a friend's looks: the friend's current rider, loaded from the
	/// game server by user id. Until it arrives, or if it cannot be loaded, the ghost keeps the
	/// looks it has.
	/// </summary>
	public class FriendCustomizationSerialization : MonoBehaviour
	{
		[SerializeField]
		private CharacterCustomization _characterCustomization;
		[SerializeField]
		private BikeCustomization _bikeCustomization;

		private PlayerProfileCharacterInfo _friendCharacterInfo;

		public void SetPlayerUserID(string userID)
		{
			if (_friendCharacterInfo == null)
			{
				_friendCharacterInfo = new PlayerProfileCharacterInfo(ApplicationFactory.GetAWSElasticBeanStalk(), ApplicationFactory.GetGameOnlineManager());
				_friendCharacterInfo.me_onLoadingCharacter += OnFinishLoadCharacter;
			}
			_friendCharacterInfo.LoadingCharacterFromAWS(userID);
		}

		private void OnFinishLoadCharacter(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileCharacterInfo characterInfo)
		{
			Dictionary<EModelCategory, CustomSerializeInfo> looks = characterInfo.m_currentSerializeInfo;
			if (error != null || looks == null)
			{
				return;
			}
			CustomSerializeInfo info;
			if (_characterCustomization != null && looks.TryGetValue(EModelCategory.HUMANOID, out info))
			{
				_characterCustomization.ReadCustomSerializeInfo(info);
			}
			if (_bikeCustomization != null && looks.TryGetValue(EModelCategory.BIKE, out info))
			{
				_bikeCustomization.ReadCustomSerializeInfo(info);
			}
		}
	}
}
