using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fenrivel.Customization;
using System;
using JsonFx.Json;
using Fenrivel.AWS;
using Fenrivel.Online;

namespace Fenrivel.BikePlayer.Profile
{
	/// <summary>
	/// Holds one player's riders, keyed by name, each mapped to per-category appearance data, plus
	/// which rider is selected. Riders created or changed locally are tracked so that a save can
	/// send only those.
	/// </summary>
	public class PlayerProfileCharacterInfo
	{
		/// <summary>
		/// Gets the current character.
		/// </summary>
		/// <value>The current character name.</value>
		public string m_currentCharacter
		{
			get {	return _currentCharacter; }
		}
		
		/// <summary>
		/// Gets the m_characterList.
		/// </summary>
		/// <value>The m_character list.</value>
		public string[] m_characterList
		{
			get {	
				// The array is sized from the current count, so it matches the keys exactly. Order
				// follows the dictionary's enumeration order, not creation order.
				string[] characterArray = new string[m_characterCount];
				_characterDict.Keys.CopyTo(characterArray, 0);
				return characterArray;
			}
		}
		
		/// <summary>
		/// Gets the m_character count count.
		/// </summary>
		/// <value>The m_character count.</value>
		public int m_characterCount
		{
			get {	return _characterDict.Count; }
		}
			
		/// <summary>
		/// Gets the m_current serialize info.
		/// </summary>
		/// <value>The m_current serialize info.</value>
		public Dictionary<EModelCategory, CustomSerializeInfo> m_currentSerializeInfo {
			get 
			{
				// Returns null both when nothing is selected and when the selected rider has never
				// been customized, because new riders are stored with a null value.
				if (_currentCharacter != null && _characterDict.ContainsKey(_currentCharacter))
				{
					return _characterDict[_currentCharacter];	
				}
				return null;
			}
		}
		
		/// <summary>
		/// Gets the m_user id.
		/// </summary>
		/// <value>The m_user id.</value>
		public string m_userId {get; private set;}
		
		/// <summary>
		/// Gets the m_awsDataStatus.
		/// </summary>
		/// <value>The AWS data flag.</value>
		public EProfileAWSDataFlag m_awsDataStatus {get; private set;}
		
		/// <summary>
		/// Gets the m_character loading flag.
		/// </summary>
		/// <value>The m_character loading flag.</value>
		public EProfileLoadingFlag m_loadingStatus {get; private set;}
		
		/// <summary>
		/// Gets the m_loading timestamp.
		/// </summary>
		/// <value>The m_loading timestamp.</value>
		public DateTime m_loadingTimestamp {get; private set;}

		/// <summary>
		/// The m_player characters (store saveData).
		/// </summary>		
		private string _currentCharacter;
		private Dictionary<string, Dictionary<EModelCategory, CustomSerializeInfo>> _characterDict;
		private HashSet<string> _unsaveChangedCharacter;
		
		/// <summary>
		/// The m_aws elastic bean stalk.
		/// </summary>
		private AWSElasticBeanStalk _awsElasticBeanStalk;
		
		/// <summary>
		/// The me_on loading character.
		/// </summary>
		public OnFinishLoadCharacter me_onLoadingCharacter;
		
		/// <summary>
		/// The _game online manager.
		/// </summary>
		private GameOnlineManager _gameOnlineManager;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Fenrivel.BikePlayer.Profile.PlayerProfileCharacterInfo"/> class.
		/// </summary>
		/// <param name="awsElasticBeanStalk">Aws elastic bean stalk.</param>
		/// <param name="gameOnlineManager">Game online manager.</param>
		public PlayerProfileCharacterInfo(AWSElasticBeanStalk awsElasticBeanStalk, GameOnlineManager gameOnlineManager)
		{
			_gameOnlineManager = gameOnlineManager;	
			_awsElasticBeanStalk = awsElasticBeanStalk;	
			
			_characterDict = new Dictionary<string, Dictionary<EModelCategory, CustomSerializeInfo>>();
			_unsaveChangedCharacter = new HashSet<string>();
			
			// Initial loading and auth flag.
			m_loadingStatus = EProfileLoadingFlag.NO_LOADING; 
			m_awsDataStatus = EProfileAWSDataFlag.NONE; 
			_currentCharacter = null;
			m_loadingTimestamp = DateTime.MinValue;
			
			// Default create player character
			CreateCharacter("Raider");
		}
		
		/// <summary>
		/// Raises the get character aw event.
		/// </summary>
		/// <param name="res">Res.</param>
		private void OnGetCharacterAWS(AWSElasticReponse res)
		{			
			// Refresh loading frame. NO_LOADING again
			m_loadingStatus = EProfileLoadingFlag.NO_LOADING;	
			
			// Error if message is not empty
			string errorMsg = null;
			
			// Receive Response and Deserialize Character
			if (string.IsNullOrEmpty(res.m_error))
			{
				// Deserialize Json (Character)
				Dictionary<string, object> jsonDict = JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
				DeserializeJson(jsonDict);
				
				// Add AWS Data flag
				m_awsDataStatus = EProfileAWSDataFlag.CHARACTER_INFO;
			}
			else
			{
				// Retrieve information accroding to the errorCode
				string errorCode = res.m_errCode;
				string errorString = res.m_errMsg;
				errorMsg = string.Format("Code:{0}, Message:{1}", errorCode, errorString);
				
				// Error message invoke
				m_awsDataStatus = EProfileAWSDataFlag.NONE;
			}
			
			// Invoke after finish loading.
			if (me_onLoadingCharacter != null)
			{
				// errorMsg stays null on success, so a null first argument tells the listener the
				// load worked.
				me_onLoadingCharacter(errorMsg, m_awsDataStatus, m_loadingStatus, this);	
			}
		}
		
		/// <summary>
		/// Raises the start resolve conficto.
		/// </summary>
		/// <param name="userId">User identifier.</param>
		public void OnStartResolveConfict(string userId)
		{
			// Records when this load began. The status stays LOADING_CHARACTER until
			// OnFinishResolveConfict resets it.
			m_loadingTimestamp = DateTime.Now;
			m_loadingStatus = EProfileLoadingFlag.LOADING_CHARACTER;
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
			m_userId = userId;
		}
		
		/// <summary>
		/// Raises the finish resolve confict event.
		/// </summary>
		/// <param name="error">Error.</param>
		/// <param name="jsonDict">Json dict.</param>
		public void OnFinishResolveConfict(string error, Dictionary<string, object> jsonDict)
		{
			// Not loading
			m_loadingStatus = EProfileLoadingFlag.NO_LOADING;
			
			if(string.IsNullOrEmpty(error))
			{
				// Deserialize Json (Character)
				DeserializeJson(jsonDict);
				
				// Add AWS Data flag
				m_awsDataStatus = EProfileAWSDataFlag.CHARACTER_INFO;
			}
			else
			{
				// Error message invoke
				m_awsDataStatus = EProfileAWSDataFlag.NONE;	
			}
		}

		
		/// <summary>
		/// Unloads the character data.
		/// </summary>
		public void UnloadCharacter()
		{
			// UserID
			m_userId = null;
			
			// Reset Json
			_characterDict.Clear();
			_unsaveChangedCharacter.Clear();
			_currentCharacter = null;
			CreateCharacter("Raider");
			
			// Character flag
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
		}
		
		/// <summary>
		/// Loadings the character from aws.
		/// </summary>
		/// <param name="userId">User identifier.</param>
		public void LoadingCharacterFromAWS(string userId)
		{
			m_loadingTimestamp = DateTime.Now;
			m_loadingStatus = EProfileLoadingFlag.LOADING_CHARACTER;
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
			m_userId = userId;
				
			Dictionary<string, string> informDict = new Dictionary<string, string>();
			// user_id and the token identify the logged-in session, while profile_id names whose
			// riders to fetch. The two can differ.
			informDict["user_id"] = _gameOnlineManager.m_gameUserID;
			informDict["access_token"] = _gameOnlineManager.GetSessionToken();
			informDict["profile_id"] = m_userId;
			
			_awsElasticBeanStalk.API("/getCharacters", informDict, OnGetCharacterAWS);	
		}
		
		/// <summary>
		/// Saves the character to aws.
		/// </summary>
		public void SaveCharacterToAWS()
		{
			// Serialize play character information
			Dictionary<string, object> jsonDict = SerializeJson(true);
			
			// Generate and Send message to AWS Backend
			Dictionary<string, string> informDict = new Dictionary<string, string>();
			// Unlike the load request, the save is keyed by m_userId, the profile set by the last
			// load or conflict resolution.
			informDict["user_id"] = m_userId;
			informDict["access_token"] = _gameOnlineManager.GetSessionToken();
			// Only the current selection and the riders marked as changed are sent. The callback
			// observes the result of the request.
			HashSet<string> sentCharacters = new HashSet<string>(_unsaveChangedCharacter);
			_awsElasticBeanStalk.API("/saveCharacters", informDict, jsonDict, res => {
				OnSave(res);
				if (!string.IsNullOrEmpty(res.m_error)) {
					foreach (string name in sentCharacters) {
						if (_characterDict.ContainsKey(name)) {
							_unsaveChangedCharacter.Add(name);
						}
					}
				}
			});
			// The change set is emptied as soon as the request is issued. If the request fails,
			// the sent riders that still exist are marked unsaved again.
			_unsaveChangedCharacter.Clear();
		}
		

		private void OnSave(AWSElasticReponse res) {
			if(string.IsNullOrEmpty(res.m_error)) {
				Debug.Log("Save Character Success.");	
			}
			else {
				Debug.Log("Save Character fail.");		
			}
		}
		
		/// <summary>
		/// Serializes the json.
		/// </summary>
		/// <returns>The json.</returns>
		public Dictionary<string, object> SerializeJson()
		{
			return SerializeJson(false);
		}
		
		/// <summary>
		/// Serializes the json.
		/// </summary>
		/// <returns>The json.</returns>
		/// <param name="onlyUnsavedChanged">If set to <c>true</c> only unsaved changed.</param>
		public Dictionary<string, object> SerializeJson(bool onlyUnsavedChanged)
		{
			Dictionary<string, object> jsonDict = new Dictionary<string, object>();
			jsonDict["CurrentCharacter"] = _currentCharacter;

			int characterCount = 0;
			IEnumerable<string> characterTobeSerializeEnumerator = null;
			if (onlyUnsavedChanged)
			{
				characterCount = _unsaveChangedCharacter.Count;
				characterTobeSerializeEnumerator = _unsaveChangedCharacter;
			}
			else
			{
				characterCount = m_characterCount;
				characterTobeSerializeEnumerator = _characterDict.Keys;
			}
			
			// When there is nothing to write, "CharacterList" is left out entirely. Reading that
			// back yields no riders except the default.
			if (characterCount > 0)
			{
				// Get character equipment and status info
				Dictionary<string, object> characterDict = new Dictionary<string, object>();
				foreach (string key in characterTobeSerializeEnumerator)
				{
					// A rider that was created but never customized keeps a null entry and is
					// written as JSON null. DeserializeJson recreates it from the key alone.
					if (_characterDict[key] == null)
					{
						characterDict.Add(key, null);
					}
					else
					{
						Dictionary<string, object> seriDict = new Dictionary<string, object>();
						foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> p in _characterDict[key])
						{
							// Categories are keyed by their enum's integer value as text (for
							// example category 3 becomes "3"). DeserializeJson parses these back
							// with int.TryParse.
							seriDict.Add(((int)p.Key).ToString(), p.Value.WriteJsonDict());
						}
						characterDict.Add(key, seriDict);
					}
				}
				jsonDict["CharacterList"] = characterDict;
			}
			
			return jsonDict;
		}
		
		
		/// <summary>
		/// Deserializes the json.
		/// </summary>
		/// <param name="jsonDict">Json dict.</param>
		public void DeserializeJson(Dictionary<string, object> jsonDict)
		{
			// Reset Json
			_currentCharacter = null;
			// Everything is cleared first, so the JSON replaces the whole roster rather than
			// merging into it.
			_characterDict.Clear();
			_unsaveChangedCharacter.Clear();
			
			// Read player character from jsonDict
			if (jsonDict.ContainsKey("CurrentCharacter"))
			{
				// A non-string value here becomes null and is handled by the fallback selection
				// below.
				_currentCharacter = jsonDict["CurrentCharacter"] as string;
			}
			if (jsonDict.ContainsKey("CharacterList"))
			{
				Dictionary<string, object> characterDict = jsonDict["CharacterList"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> p in characterDict)
				{
					if (!HaveCharacter(p.Key))
					{
						// The rider is created before its data is read, so even a null or
						// unreadable entry still appears in the roster. If JSON named no current
						// rider, the first one created this way becomes selected.
						CreateCharacter(p.Key);	
					}
					
					Dictionary<string, object> seriDict = p.Value as Dictionary<string, object>;
					if (seriDict != null)
					{
						Dictionary<EModelCategory, CustomSerializeInfo> serializationInfo = new Dictionary<EModelCategory, CustomSerializeInfo>();
						foreach (KeyValuePair<string, object> pp in seriDict)
						{
							int category;
							// Keys that are not integers are skipped silently instead of failing
							// the whole load.
							if (int.TryParse(pp.Key, out category))
							{
								EModelCategory type = (EModelCategory)category;
								// The factory is given both the rider name and the category, so
								// each entry is built for its own rider.
								CustomSerializeInfo info = CustomSerializeInfoFactory.CreateEmptySerializeInfo(p.Key, type);
								info.ReadJsonDict(pp.Value as Dictionary<string, object>);
								serializationInfo.Add(type, info);
							}
						}
						
						// An entry with no readable categories keeps the null value from
						// CreateCharacter.
						if (serializationInfo.Count > 0)
						{
							// Passing false keeps data just loaded from the backend out of the set
							// sent on the next save.
							SetCustomSerializeInfoDict(p.Key, serializationInfo, false);
						}
						
					}
				}
			}
			
			// No valid current character: select the first one or create a default
			if (_currentCharacter == null || !_characterDict.ContainsKey(_currentCharacter))
			{
				// Picks whichever key the dictionary enumerates first, so the choice is arbitrary,
				// not the oldest rider.
				if (m_characterCount > 0)
				{
					foreach (string key in _characterDict.Keys)
					{
						_currentCharacter = key;
						break;
					}
				}
				else
				{
					CreateCharacter("Raider");
				}
			}
		}
		
		/// <summary>
		/// Renames the character.
		/// </summary>
		/// <param name="currentName">Current name.</param>
		/// <param name="newName">New name.</param>
		public void RenameCharacter(string currentName, string newName)
		{
			Dictionary<EModelCategory, CustomSerializeInfo> seriInfo = null;
			// Renaming does nothing if the old name is absent or the new name is already taken.
			// This prevents overwriting another rider's data.
			if (_characterDict.TryGetValue(currentName, out seriInfo) && !_characterDict.ContainsKey(newName))
			{
				_characterDict.Remove(currentName);
				_unsaveChangedCharacter.Remove(currentName);
				_unsaveChangedCharacter.Add(newName);
				// The same appearance object moves to the new key, and only the dictionary entry
				// changes.
				_characterDict.Add(newName, seriInfo);
				
				// The selection follows the rename, so the current rider stays valid.
				if(currentName == _currentCharacter)
				{
					_currentCharacter = newName;
				}
			}
			else
			{
				//Do nothing	
			}
		}
		
		/// <summary>
		/// Deletes the character.
		/// </summary>
		/// <param name="name">Name.</param>
		public void DeleteCharacter(string name)
		{
			_characterDict.Remove(name);
			_unsaveChangedCharacter.Remove(name);
			if (name == _currentCharacter)
			{
				// Select new play character
				string[] array = m_characterList;
				// Deleting the selected rider falls back to the first remaining one, or to no
				// selection if the roster is now empty.
				if (array.Length > 0)
				{
					_currentCharacter = array[0];
				}
				else
				{
					_currentCharacter = null;	
				}
			}
		}
		
		/// <summary>
		/// Creates the character.
		/// </summary>
		/// <param name="character">Character.</param>
		public void CreateCharacter(string character)
		{
			// Duplicate names are ignored, so existing appearance data is never reset to null.
			if (!_characterDict.ContainsKey(character))
			{
				// Create new prefab
				_characterDict.Add(character, null);
				
				// New riders count as unsaved, so a partial save includes them.
				_unsaveChangedCharacter.Add(character);
				
				// If their are no character, select this character
				if (_currentCharacter == null)
				{
					_currentCharacter = character;
				}
			}
			else
			{
				// Do nothing
			}
		}
		
		/// <summary>
		/// Determines whether this instance have character the specified character.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance have the character specified character; otherwise, <c>false</c>.
		/// </returns>
		/// <param name="character">Character.</param>
		public bool HaveCharacter(string character)
		{
			return _characterDict.ContainsKey(character);
		}
		
		/// <summary>
		/// Selects the character.
		/// </summary>
		/// <param name="character">Character.</param>
		public void SelectCharacter(string character)
		{
			// Unknown names leave the selection unchanged, so the current rider always names an
			// existing entry or is null.
			if(_characterDict.ContainsKey(character))
			{
				_currentCharacter = character;
			}
			else
			{
				//Do nothing	
			}
		}

		/// <summary>
		/// Gets the custom skin info dict.
		/// </summary>
		/// <returns>
		/// The custom skin info dict.
		/// </returns>
		/// <param name='character'>
		/// Character.
		/// </param>
		public Dictionary<EModelCategory, CustomSerializeInfo> GetCustomSerializeInfoDict(string character)
		{
			Dictionary<EModelCategory, CustomSerializeInfo> retval;
			// Returns null both for unknown riders and for riders that exist but have no
			// customization yet.
			_characterDict.TryGetValue(character, out retval);
			return retval;
		}

		/// <summary>
		/// Sets the custom info dict.
		/// </summary>
		/// <param name='character'>
		/// Character.
		/// </param>
		/// <param name='serializeInfo'>
		/// Serialize info.
		/// </param>
		public void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo)
		{
			SetCustomSerializeInfoDict(character, serializeInfo, true);
		}
		
		/// <summary>
		/// Sets the custom info dict.
		/// </summary>
		/// <param name='character'>
		/// Character.
		/// </param>
		/// <param name='serializeInfo'>
		/// Serialize info.
		/// </param>
		private void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo, bool markUnsavedChange)
		{
			if(markUnsavedChange) {
				_unsaveChangedCharacter.Add(character);	
			}
			// The indexer adds the rider if missing, so this can also create a rider without going
			// through CreateCharacter.
			_characterDict[character] = serializeInfo;
		}
	}
}
