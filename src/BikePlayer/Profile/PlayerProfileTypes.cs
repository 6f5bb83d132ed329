/*
 * Defines the callbacks a player profile reports through when it loads, unloads, saves or changes
 * characters, and two bit-flag enums. Each load callback passes an error string, one flag naming
 * the AWS data parts and one naming the loading parts, next to the loaded object.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.AWS;
using Fenrivel.Customization;
using Fenrivel.ContentLock;

namespace Fenrivel.BikePlayer.Profile
{
	public delegate void OnFinishLoadProfileAWS( string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile);
	public delegate void OnFinishLoadCharacter( string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileCharacterInfo profileCharacterInfo);
	public delegate void OnFinishLoadGamePlayInfo( string error, EProfileAWSDataFlag dataAWSStatus, EProfileLoadingFlag loadingStatus, PlayerProfileGamePlayInfo profileGameplayInfo);
	public delegate void OnUnloadedProfileAWS( PlayerProfile playerProfile );
	public delegate void OnCharacterChange(string oldCharacter, string newCharacter);
	public delegate void OnCreateCharacter(string character);
	public delegate void OnFinishSaveGameplayInfo(string error);
	
	/// <summary>
	/// Flags combine bitwise: loading both parts is LOADING_CHARACTER | LOADING_GAMEPLAY_INFO, 1 |
	/// 2 = 3, which is LOADING_ALL, and clearing one bit leaves the other set.
	/// </summary>
	[System.Flags]
	public enum EProfileLoadingFlag
	{
		NO_LOADING			= 0			,
		LOADING_CHARACTER	= 1 << 0	,
		LOADING_GAMEPLAY_INFO =	1 << 1	,
		LOADING_ALL			= LOADING_CHARACTER | LOADING_GAMEPLAY_INFO,
	}

	/// <summary>
	/// Uses the same bit layout as the loading flags, so CHARACTER_INFO is 1, GAMEPLAY_INFO is 2
	/// and ALL is 3.
	/// </summary>
	[System.Flags]
	public enum EProfileAWSDataFlag
	{
		NONE			= 0		,
		CHARACTER_INFO	= 1 << 0,
		GAMEPLAY_INFO	= 1 << 1,
		ALL				= CHARACTER_INFO | GAMEPLAY_INFO,
	}
}
