/*
 * Holds a player's profile as two parts, gameplay data and character data, behind one object whose
 * properties and methods mostly forward to those parts. Local data is read from the ObscuredPrefs
 * key "PlayerProfile" or, when that key is absent, from a JSON file at the save path, and is
 * written back to ObscuredPrefs. When the stored user ID matches the online manager's current game
 * user, saving goes to the online backend instead, with each part saving itself. Loading from the
 * backend either lets each part load on its own or posts both local parts to a conflict-resolving
 * endpoint. Completion is reported through me_onFinishLoadProfileAWS with the combined status of
 * both parts, and unloading clears the user and reloads local data.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.IO;

using CodeStage.AntiCheat.ObscuredTypes;

using JsonFx.Json;

using Fenrivel.AWS;

using Fenrivel.Online;
using Fenrivel.Trick;


using Fenrivel.Brooster;

using Fenrivel.IGP.VirtualEconomic;

using Fenrivel.Customization;

namespace Fenrivel.BikePlayer.Profile
{
    /// <summary>
    /// Facade over PlayerProfileGamePlayInfo and PlayerProfileCharacterInfo that decides between
    /// local and online storage from _userID and relays the parts' load events to its own
    /// listeners.
    /// </summary>
    public class PlayerProfile
    {        
        /// <summary>
        /// Raised once per part that finishes loading and once after a conflict-resolving load,
        /// always with the combined status, so a listener must check m_awsDataStatus or
        /// m_loadingStatus to know whether both parts are done.
        /// </summary>
        public event OnFinishLoadProfileAWS me_onFinishLoadProfileAWS = null;
        /// <summary>
        /// Raised at the end of UnloadProfileFromAWS, after local data has been reloaded, so
        /// handlers already see the offline profile.
        /// </summary>
        public event OnUnloadedProfileAWS me_onUnloadedProfileAWS = null;

        #region Public properties
        public int m_notSavePlaySessionCount
        {
            get;
            set;
        }
        public int m_lastNotSavePlaySessionCount
        {
            get;
            set;
        }
        public bool m_newLeveledUp
        {
            get;
            set;
        }
        public bool m_newPlayCount
        {
            get;
            set;
        }
        public bool m_playTutorial = false;

        public HashSet<BroosterInfo.EBroosterType> m_activatedBroosters
        {
            get
            {
                return _profileGamePlayInfo.m_activatedBroosters;
            }
        }

        public HashSet<BroosterInfo.EBroosterType> m_usingBroosters
        {
            get
            {
                return _profileGamePlayInfo.m_usingBroosters;
            }
        }

        public string m_currentCharacter
        {
            get
            {
                return _profileCharacterInfo.m_currentCharacter;
            }
        }

        public bool m_adDisabled
        {
            get
            {
                return _profileGamePlayInfo.m_adDisabled;
            }
            set
            {
                _profileGamePlayInfo.m_adDisabled = value;
            }
        }

        public bool m_staterPackPurchased
        {
            get
            {
                return _profileGamePlayInfo.m_starterPackPurchased;
            }
            set
            {
                _profileGamePlayInfo.m_starterPackPurchased = value;
            }
        }

        public string[] m_characterList
        {
            get
            {
                return _profileCharacterInfo.m_characterList;
            }
        }

        public DateTime m_newLoginDateTime
        {
            get
            {
                return _newLoginDateTime;
            }
        }

        public DateTime m_lastLoginDateTime
        {
            get
            {
                return _lastLoginDateTime;
            }
        }

        public bool IsInSlot(ETrick trick)
        {
            return _profileGamePlayInfo.m_usingTricks.Contains(trick);
        }

        public ETrick GetTrickAtSlot(int slotIdx)
        {
            // Only the upper bound is checked: any index at or past the end returns ETrick.NONE,
            // so an unfilled slot reads as empty, while a negative index is not caught here.
            if (slotIdx < _profileGamePlayInfo.m_usingTricks.Count)
            {
                return _profileGamePlayInfo.m_usingTricks[slotIdx];
            }
            return ETrick.NONE;
        }

        public int GetOwnTrickCount()
        {
            return _profileGamePlayInfo.m_ownTricks.Count;
        }

        public bool OwnThisTrick(ETrick trick)
        {
            return _profileGamePlayInfo.m_ownTricks.Contains(trick);
        }

        public List<ETrick>.Enumerator GetOwnTricksEnumerator()
        {
            return _profileGamePlayInfo.m_ownTricks.GetEnumerator();
        }

        public void AddOwnTrick(ETrick trick)
        {
            // The Contains check keeps the owned list free of duplicates, so GetOwnTrickCount
            // counts distinct tricks and adding an owned trick again does nothing.
            if (!_profileGamePlayInfo.m_ownTricks.Contains(trick)) _profileGamePlayInfo.m_ownTricks.Add(trick);
        }

        public DateTime m_nextHeartGenerateTimestamp
        {
            get
            {
                return _profileGamePlayInfo.m_nextHeartGenerateTimestamp;
            }
        }

        public TimeSpan m_timeLeftTillNextHeart
        {
            get
            {
                return _profileGamePlayInfo.m_timeLeftTillNextHeart;
            }
        }

        public int m_heartCount
        {
            get
            {
                return _profileGamePlayInfo.m_heartCount;
            }
        }

        public int m_characterCount
        {
            get
            {
                return _profileCharacterInfo.m_characterCount;
            }
        }

        public int m_currentLevel
        {
            get
            {
                return _profileGamePlayInfo.m_currentLevel;
            }
        }

        public int m_currentXP
        {
            get
            {
                return _profileGamePlayInfo.m_currentXP;
            }
        }

        public int m_currentScoreLevel
        {
            get
            {
                return _profileGamePlayInfo.m_currentScoreLevel;
            }
        }

        public int m_currentTrickTimeLevel
        {
            get
            {
                return _profileGamePlayInfo.m_currentTrickTimeLevel;
            }
        }

        public int m_currentEnergyLevel
        {
            get
            {
                return _profileGamePlayInfo.m_currentEnergyLevel;
            }
        }

        public uint m_nutCoinWithoutPendingTransaction
        {
            get
            {
                return _profileGamePlayInfo.m_nutCoinWithoutPendingTransaction;
            }
        }

        public string m_bonusTypeName
        {
            get
            {
                return _profileGamePlayInfo.m_loginBonusType;
            }
        }

        public Dictionary<string, int> m_loginBonusDict
        {
            get
            {
                return _profileGamePlayInfo.m_loginBonusDict;
            }
        }

        public uint m_nutCoin
        {
            get
            {
                return _profileGamePlayInfo.m_nutCoin;
            }
        }

        public string m_userID
        {
            get
            {
                return _userID;
            }
        }

        public int m_playCount
        {
            get
            {
                return _profileGamePlayInfo.m_playCount;
            }
            set
            {
                _profileGamePlayInfo.m_playCount = value;
            }
        }

        public EProfileLoadingFlag m_loadingStatus
        {
            get
            {
                // Each part keeps its own loading flags, and the bitwise OR reports any flag set
                // by either part.
                return _profileGamePlayInfo.m_loadingStatus | _profileCharacterInfo.m_loadingStatus;
            }
        }

        public EProfileAWSDataFlag m_awsDataStatus
        {
            get
            {
                // Combined like m_loadingStatus, so a bit is present when at least one part has
                // set it.
                return _profileCharacterInfo.m_awsDataStatus | _profileGamePlayInfo.m_awsDataStatus;
            }
        }

        public bool m_isLogIn
        {
            get
            {
                // True only when the combined flags equal ALL exactly; with just one part loaded
                // from the backend the player still reads as logged out.
                return m_awsDataStatus == EProfileAWSDataFlag.ALL; 
            }
        }

        public uint m_wrenchCoin
        {
            get
            {
                return _profileGamePlayInfo.m_wrenchCoin;
            }
        }

        public Dictionary<EModelCategory, CustomSerializeInfo> m_currentSerializeInfo
        {
            get
            {
                return _profileCharacterInfo.m_currentSerializeInfo;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The public methods from here down to SelectCharacter forward to one of the two parts and
        /// add no logic of their own, so rules such as heart limits, coin checks and upgrade costs
        /// live in those parts.
        /// </summary>
        public bool CanShowStarterPack()
        {
            return _profileGamePlayInfo.CanShowStarterPack();
        }

        public int GetDayLeftStaterPack()
        {
            return _profileGamePlayInfo.GetDaysLeftForStarterPack();
        }

        public void SetHeartInfo(int heartCount, DateTime nextHeartDateTime)
        {
            _profileGamePlayInfo.SetHeartInfo(heartCount, nextHeartDateTime);
        }

        public void SetLastLoginInfo(DateTime lastLoginDateTime)
        {
            // The previous value is kept apart from the current session's time; Serialize stores
            // _newLoginDateTime, so on the next launch it becomes the last login.
            _lastLoginDateTime = lastLoginDateTime;
            // The current login is always reset to the present moment, whatever timestamp is
            // passed in.
            _newLoginDateTime = DateTime.Now;
        }

        public bool IsBroosterAvailable(BroosterInfo.EBroosterType broosterType)
        {
            return _profileGamePlayInfo.IsBroosterAvailable(broosterType);
        }

        public bool IsBroosterAdReward(BroosterInfo.EBroosterType broosterType)
        {
            return _profileGamePlayInfo.IsBroosterAdReward(broosterType);
        }

        public bool IsBroosterUserSelected(BroosterInfo.EBroosterType brooster)
        {
            return _profileGamePlayInfo.IsBroosterUserSelected(brooster);
        }

        public bool IsBroosterActivated(BroosterInfo.EBroosterType brooster)
        {
            return _profileGamePlayInfo.IsBroosterActivated(brooster);
        }

        public bool IsHeartAtMax()
        {
            return _profileGamePlayInfo.IsHeartAtMax();
        }

        public void AddHearts(int num)
        {
            _profileGamePlayInfo.AddHearts(num); 
        }

        public void RefillHearts()
        {
            _profileGamePlayInfo.RefillHearts();
        }

        public bool ConsumeHeart()
        {
            return _profileGamePlayInfo.ConsumeHeart();
        }

        public void Reset()
        {
            _profileGamePlayInfo.Reset();
        }

        public void AddXP(int xpValue, out bool leveledUp)
        {
            _profileGamePlayInfo.AddXP(xpValue, out leveledUp);
        }

        public void UnBuyBroosterItem(int priceTier, BroosterInfo.EBroosterType broosterType)
        {
            _profileGamePlayInfo.UnBuyBroosterItem(priceTier, broosterType);
        }

        public bool BuyBroosterItem(int priceTier, BroosterInfo.EBroosterType broosterType)
        {
            return _profileGamePlayInfo.BuyBroosterItem(priceTier, broosterType);
        }

        public void SetBroosterReward(BroosterInfo.EBroosterType broosterType)
        {
            _profileGamePlayInfo.SetBroosterReward(broosterType);
        }

        public BroosterInfo.EBroosterType GetBroosterReward()
        {
            return _profileGamePlayInfo.GetBroosterReward();
        }

        public void RecheckCoinsUsedForBrooster()
        {
            _profileGamePlayInfo.RecheckCoinsUsedForBrooster();
        }

        public bool UpgradeScoreItem()
        {
            return _profileGamePlayInfo.UpgradeScoreItem();
        }

        public bool UpgradeEnergy()
        {
            return _profileGamePlayInfo.UpgradeEnergy();
        }

        /// <summary>
        /// Maps to the trick-time upgrade in the gameplay part, which is the level read back
        /// through m_currentTrickTimeLevel.
        /// </summary>
        public bool UpgradePowerUpTime()
        {
            return _profileGamePlayInfo.UpgradeTrickTime();
        }

        public void SetBikeLevel(string frameKey, int level)
        {
            _profileGamePlayInfo.SetBikeLevel(frameKey, level);
        }

        public int GetBikeLevel(string frameKey)
        {
            return _profileGamePlayInfo.GetBikeLevel(frameKey);
        }

        public void OnActivatedBrooster(BroosterInfo.EBroosterType broosterType)
        {
            _profileGamePlayInfo.OnActivatedBrooster(broosterType);
        }

        public void OnFinishScoreSummary()
        {
            _profileGamePlayInfo.OnFinishScoreSummary();
        }

        public void AddCoins(uint nutCoin, uint wrenchCoin)
        {
            _profileGamePlayInfo.AddCoins(nutCoin, wrenchCoin);
        }

        public void ConsumeCoins(uint coinCount)
        {
            _profileGamePlayInfo.ConsumeCoins(coinCount);
        }

        public void ConsumeWrenches(uint wrenchCoin)
        {
            _profileGamePlayInfo.ConsumeWrenches(wrenchCoin);
        }

        public void RenameCharacter(string currentName, string newName)
        {
            _profileCharacterInfo.RenameCharacter(currentName, newName);
        }

        public void DeleteCharacter(string name)
        {
            _profileCharacterInfo.DeleteCharacter(name);
        }

        public void SetTrickAtSlot(int slotIdx, ETrick trick)
        {
            // No bounds check, unlike GetTrickAtSlot: the slot must already exist in the
            // using-tricks collection before it can be written.
            _profileGamePlayInfo.m_usingTricks[slotIdx] = trick;
        }

        public void CreateCharacter(string character)
        {
            _profileCharacterInfo.CreateCharacter(character);
        }

        public bool HaveCharacter(string character)
        {
            return _profileCharacterInfo.HaveCharacter(character);
        }

        public void SelectCharacter(string character)
        {
            _profileCharacterInfo.SelectCharacter(character);
        }

        public Dictionary<EModelCategory, CustomSerializeInfo> GetCustomSerializeInfoDict(string character)
        {
            return _profileCharacterInfo.GetCustomSerializeInfoDict(character);
        }

        public void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo)
        {
            _profileCharacterInfo.SetCustomSerializeInfoDict(character, serializeInfo);
        }

        public static string GetLocalProfileSavePath()
        {
            // Application.persistentDataPath joined with a forward slash, which .NET accepts as a
            // separator on every platform Unity targets.
            return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "localProfile.sav";
        }

        public void SaveProfile()
        {
            // Uses the path given to the constructor; when that is null and the profile is
            // offline, Serialize still stores to ObscuredPrefs.
            SaveProfile(_savePath);
        }

        private void OnFinishLoadingCharInfo(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileCharacterInfo charInfo)
        {
            // The arguments from the character part are ignored; the event reports the
            // profile-wide status so listeners see the state of both parts, not just this one.
            if (me_onFinishLoadProfileAWS != null) me_onFinishLoadProfileAWS(error, m_awsDataStatus, m_loadingStatus, this);
        }

        public void OnFinishedShowDailyBonus()
        {
            _profileGamePlayInfo.OnFinishedShowDailyBonus();
        }

        private void OnFinishLoadingGamePlayInfo(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileGamePlayInfo gameplayInfo)
        {
            // Mirrors OnFinishLoadingCharInfo for the gameplay part, so a plain load of both parts
            // fires me_onFinishLoadProfileAWS twice.
            if (me_onFinishLoadProfileAWS != null) me_onFinishLoadProfileAWS(error, m_awsDataStatus, m_loadingStatus, this);
        }

        public DateTime GetLoadTimestamp(EProfileAWSDataFlag dataFlag)
        {
            if (dataFlag == EProfileAWSDataFlag.ALL)
            {
                // For ALL the earlier of the two timestamps is returned, the age of the staler
                // part; when they are equal the gameplay timestamp is returned.
                if (_profileCharacterInfo.m_loadingTimestamp < _profileGamePlayInfo.m_loadingTimestamp)
                {
                    return _profileCharacterInfo.m_loadingTimestamp;
                }
                else
                {
                    return _profileGamePlayInfo.m_loadingTimestamp;
                }
            }
            else if (dataFlag == EProfileAWSDataFlag.CHARACTER_INFO)
            {
                return _profileCharacterInfo.m_loadingTimestamp;
            }
            else if (dataFlag == EProfileAWSDataFlag.GAMEPLAY_INFO)
            {
                return _profileGamePlayInfo.m_loadingTimestamp;
            }

            // Any other flag value, including a combination other than ALL, yields
            // DateTime.MinValue.
            return DateTime.MinValue;
        }

        public void SaveProfile(string path)
        {
            // Saving goes online only when _userID is non-null and equals the online manager's
            // user; after UnloadProfileFromAWS sets _userID to null, or while another user is
            // signed in, the profile is stored locally instead.
            if (_userID != _gameOnlineManager.m_gameUserID || _userID == null)
            {
                Serialize(path, this);
            }
            else
            {
                SaveProfileToAWS();
            }
        }

        private void SaveProfileToAWS()
        {
            // The same comparison as in SaveProfile, so calling this method while the IDs differ
            // does nothing.
            if (_userID == _gameOnlineManager.m_gameUserID)
            {
                _profileCharacterInfo.SaveCharacterToAWS();
                _profileGamePlayInfo.SaveGamePlayInfoAWS();
            }
        }

        public void LoadProfileFromAWS(string userId, EProfileAWSDataFlag dataFlag, bool resolveConfict)
        {
            // Stored before any load starts, so SaveProfile treats the profile as online for this
            // user from here on, even before the loads finish.
            _userID = userId;
            // The flag is read as bits: 1 selects the character part and 2 the gameplay part, so a
            // value of 3 loads both and a value of 0 loads neither.
            bool loadCharacter = ((int)dataFlag & 1) > 0;
            bool loadGameplay = ((int)dataFlag & 2) > 0;

            if (resolveConfict)
            {
                // The conflict-resolving path ignores dataFlag and always sends and updates both
                // parts in a single request.
                LoadProfileAndResolveConfict(_userID);
            }
            else
            {
                if (loadCharacter)
                {
                    _profileCharacterInfo.LoadingCharacterFromAWS(userId);
                }
                if (loadGameplay)
                {
                    _profileGamePlayInfo.LoadGamePlayInfoAWS(userId, false);
                }
            }
        }

        public void UnloadProfileFromAWS()
        {
            // Clearing the user ID first makes later SaveProfile calls store locally.
            _userID = null;
            _profileCharacterInfo.UnloadCharacter();
            _profileGamePlayInfo.UnloadGameplayInfo();

            // After both parts are emptied, local data is read again so the offline profile
            // replaces the online one; with no save path the parts stay empty apart from whatever
            // local data ObscuredPrefs holds.
            if (_savePath != null) Deserialize();
            if (me_onUnloadedProfileAWS != null) me_onUnloadedProfileAWS(this);
        }

        private void LoadProfileAndResolveConfict(string userId)
        {
            // The request names the user and passes the session token from the online manager
            // along with it.
            Dictionary<string, string> args = new Dictionary<string, string>();
            args["user_id"] = userId;
            args["access_token"] = _gameOnlineManager.GetSessionToken();

            Dictionary<string, object> postData = new Dictionary<string, object>();
            // The parts' current local data is posted so the server can compare it with its stored
            // copy and return the merged result.
            postData["GamePlayInfo"] = _profileGamePlayInfo.SerializeJson();
            postData["CharacterInfo"] = _profileCharacterInfo.SerializeJson();

            // Both parts are told the resolve has begun before the request is sent, which puts
            // them into their loading state while the call is pending.
            _profileGamePlayInfo.OnStartResolveConfict(userId);
            _profileCharacterInfo.OnStartResolveConfict(userId);

            _awsElasticBeanStalk.API("/loadProfileAndResolveConfict", args, postData, OnFinishLoadAndResolveConflict);
        }

        private void OnFinishLoadAndResolveConflict(AWSElasticReponse response)
        {
            // An empty or null error means success; the response text is parsed as a JSON object
            // holding one entry per part.
            if (string.IsNullOrEmpty(response.m_error))
            {
                Dictionary<string, object> responseDict = JsonReader.Deserialize(response.m_text) as Dictionary<string, object>;

                // A part whose key is missing from the response is not called at all and keeps its
                // current state.
                if (responseDict.ContainsKey("GamePlayInfo"))
                {
                    _profileGamePlayInfo.OnFinishResolveConflict(null, responseDict["GamePlayInfo"] as Dictionary<string, object>);
                }

                if (responseDict.ContainsKey("CharacterInfo"))
                {
                    _profileCharacterInfo.OnFinishResolveConfict(null, responseDict["CharacterInfo"] as Dictionary<string, object>);
                }
            }
            else
            {
                // On failure both parts receive the error with no data, so each can leave its
                // loading state.
                _profileGamePlayInfo.OnFinishResolveConflict(response.m_error, null);
                _profileCharacterInfo.OnFinishResolveConfict(response.m_error, null);
            }

            UnityEngine.Debug.Log("Resolve confict data status : " + m_awsDataStatus);
            UnityEngine.Debug.Log("Resolve confict loading status : " + m_loadingStatus);

            // Unlike the per-part handlers, this event fires exactly once for the whole resolve,
            // with the server's error or null.
            if (me_onFinishLoadProfileAWS != null) me_onFinishLoadProfileAWS(response.m_error, m_awsDataStatus, m_loadingStatus, this);
        }

        public void PrintInfo()
        {
            // Nut coins are labelled Coins, wrench coins Diamond and the trick-time level
            // PowerUpTime.
            UnityEngine.Debug.Log(string.Format
                (
                    "Level = {0}\nXP = {1}\nCoins = {2}\nDiamond = {3}\nScoreLevel = {4}\nEnergyLevel = {5}\nPowerUpTime = {6}",
                    m_currentLevel,
                    m_currentXP,
                    m_nutCoin,
                    m_wrenchCoin,
                    m_currentScoreLevel,
                    m_currentEnergyLevel,
                    m_currentTrickTimeLevel
                ));
        }

        /// <summary>
        /// Builds a profile and fills it from local storage only; backend data is loaded later
        /// through LoadProfileFromAWS.
        /// </summary>
        public static PlayerProfile Deserialize(string path, PlayerVirtualMoney money, PurchaseSerializeInfo purchaseSerializeInfo, AWSElasticBeanStalk awsElasticBeanstalk, GameOnlineManager gameOnlineManager)
        {
            PlayerProfile thisInstance = new PlayerProfile(path, money, purchaseSerializeInfo, awsElasticBeanstalk, gameOnlineManager);
            thisInstance.Deserialize();
            return thisInstance;
        }

        private void Deserialize()
        {
            Dictionary<string, object> profileDict = null;
            // ObscuredPrefs takes precedence: when its key exists, the profile is parsed from it
            // and the file contents are not used.
            if (ObscuredPrefs.HasKey("PlayerProfile"))
            {
                string jsonString = ObscuredPrefs.GetString("PlayerProfile");
                profileDict = JsonReader.Deserialize(jsonString) as Dictionary<string, object>;

                if (File.Exists(_savePath))
                {
                    using (var fileStream = new FileStream(_savePath, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(fileStream))
                        {
                            string junk = reader.ReadToEnd();
                        }
                    }
                }
            }
            else if (File.Exists(_savePath))
            {
                // Without the prefs key, the JSON file at the save path is the fallback source.
                using (var fileStream = new FileStream(_savePath, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        string jsonString = reader.ReadToEnd();
                        profileDict = JsonReader.Deserialize(jsonString) as Dictionary<string, object>;
                    }
                }
            }
            // Missing storage or text that does not parse to a JSON object leaves an empty
            // dictionary, so both parts keep the defaults they were built with.
            if (profileDict == null) profileDict = new Dictionary<string, object>();

            // Each part is filled only when its entry is present and is itself a JSON object; any
            // other value type is skipped.
            if (profileDict.ContainsKey("GamePlayInfo") && (profileDict["GamePlayInfo"] is Dictionary<string, object>))
            {
                _profileGamePlayInfo.DeserializeJson(profileDict["GamePlayInfo"] as Dictionary<string, object>);
            }

            if (profileDict.ContainsKey("CharacterInfo") && (profileDict["CharacterInfo"] is Dictionary<string, object>))
            {
                _profileCharacterInfo.DeserializeJson(profileDict["CharacterInfo"] as Dictionary<string, object>);
            }

            // With no stored timestamp, the last login counts as now.
            DateTime lastLoginTimestamp = DateTime.Now;
            if (profileDict.ContainsKey("LastLoginTimestamp")) {
                string timestamp = System.Convert.ToString(profileDict["LastLoginTimestamp"]);
                // When parsing fails, TryParse sets the value to DateTime.MinValue, so an
                // unreadable timestamp becomes the earliest possible date rather than now.
                DateTime.TryParse(timestamp, out lastLoginTimestamp);
            }
            // Sets the last login from storage and starts the new session's login at the present
            // moment.
            SetLastLoginInfo(lastLoginTimestamp);
        }

        public static void Serialize(string path, PlayerProfile profile)
        {
            // A profile with no characters is never written, so an empty profile cannot overwrite
            // stored data.
            if (profile.m_characterCount == 0)
            {
                return;
            }

            Dictionary<string, object> jsonCollection = new Dictionary<string, object>();
            jsonCollection.Add("GamePlayInfo", profile._profileGamePlayInfo.SerializeJson());
            jsonCollection.Add("CharacterInfo", profile._profileCharacterInfo.SerializeJson());

            // The current session's login time is saved, and it becomes _lastLoginDateTime on the
            // next Deserialize.
            jsonCollection.Add("LastLoginTimestamp", profile.m_newLoginDateTime);

            string profileString = JsonWriter.Serialize(jsonCollection);
            // Storage always goes to ObscuredPrefs under the same key that Deserialize checks
            // first.
            ObscuredPrefs.SetString("PlayerProfile", profileString);
            ObscuredPrefs.Save();
        }
        #endregion

        #region Init and private vars
        /// <summary>
        /// Builds both parts with the shared services and wires their load events; no data is
        /// loaded here, which is what the static Deserialize or LoadProfileFromAWS do.
        /// </summary>
        public PlayerProfile(string loadPath, PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, AWSElasticBeanStalk awsElasticBeanStalk, GameOnlineManager gameOnlineManager)
        {
            _savePath = loadPath;
            m_playTutorial = false;

            // Set again by SetLastLoginInfo when local data is read, so a new profile has a valid
            // login time even before any load.
            _newLoginDateTime = DateTime.Now;
            _gameOnlineManager = gameOnlineManager;

            // The gameplay part gets the money, purchase data and online services, while the
            // character part needs only the online services.
            _profileGamePlayInfo = new PlayerProfileGamePlayInfo(playerMoney, purchaseSerializeInfo, awsElasticBeanStalk, gameOnlineManager);
            _profileCharacterInfo = new PlayerProfileCharacterInfo(awsElasticBeanStalk, gameOnlineManager);

            // These subscriptions are what turn each part's load completion into
            // me_onFinishLoadProfileAWS.
            _profileCharacterInfo.me_onLoadingCharacter += OnFinishLoadingCharInfo;
            _profileGamePlayInfo.me_onFinishLoadingGamePlayInfo += OnFinishLoadingGamePlayInfo;

            _awsElasticBeanStalk = awsElasticBeanStalk;
        }
        
        //Private
        private PlayerProfileGamePlayInfo _profileGamePlayInfo;
        private PlayerProfileCharacterInfo _profileCharacterInfo;

        /// <summary>
        /// The local file path read by Deserialize and used by the parameterless SaveProfile; when
        /// null, UnloadProfileFromAWS skips reloading local data.
        /// </summary>
        private string _savePath;
        /// <summary>
        /// Non-null from LoadProfileFromAWS until UnloadProfileFromAWS; compared with the online
        /// manager's user to choose between local and online saving.
        /// </summary>
        private string _userID;

        /// <summary>
        /// Current session login time, which is the value that gets saved.
        /// </summary>
        private DateTime _newLoginDateTime;
        /// <summary>
        /// Login time read from storage for the previous session.
        /// </summary>
        private DateTime _lastLoginDateTime;

        private GameOnlineManager _gameOnlineManager;
        private AWSElasticBeanStalk _awsElasticBeanStalk;
        #endregion
    }
}
