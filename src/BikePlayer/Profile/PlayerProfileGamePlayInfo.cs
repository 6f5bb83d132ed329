/*
 * Keeps one player's gameplay profile and syncs it with a backend through AWSElasticBeanStalk API
 * calls. The profile covers levels, XP, nut and wrench coins, hearts, boosters, tricks, bike
 * levels, the login bonus and the starter-pack state. A load marks the profile as loading and
 * sends a request, and its callback resets the profile, fills it from the returned JSON and raises
 * me_onFinishLoadingGamePlayInfo. A save sends SerializeJson's dictionary and reports an error
 * string through me_onFinishSaveGamePlayInfo. Boosters bought before a run only add their price to
 * a pending nut-coin amount, which m_nutCoin subtracts. Hearts come back one every five minutes up
 * to five, driven by _nextHeartGenerateTimestamp.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.AWS;
using JsonFx.Json;
using System;
using Fenrivel.BikePlayer;
using Fenrivel.Brooster;
using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.Online;
using System.Security.Cryptography;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Trick;
using EBroosterType = Fenrivel.Brooster.BroosterInfo.EBroosterType;

namespace Fenrivel.BikePlayer.Profile
{
    /// <summary>
    /// Coin balances are read from and written to the PlayerVirtualMoney passed to the constructor,
    /// and purchase data is handed to the PurchaseSerializeInfo it is given.
    /// </summary>
    public class PlayerProfileGamePlayInfo
    {
        /// <summary>
        /// Filled from the "type" entry of the LoginBonus block in DeserializeJson, and set to an
        /// empty string by OnFinishedShowDailyBonus.
        /// </summary>
        public string 		m_loginBonusType	{ get; private set; }
        /// <summary>
        /// Id of the profile being loaded or shown. SaveGamePlayInfoAWS only sends when it equals
        /// the online manager's user id.
        /// </summary>
        public string       m_userId            { get; private set; }
        /// <summary>
        /// Becomes GAMEPLAY_INFO only after a load or conflict resolution succeeds. It is NONE
        /// while loading and after an error.
        /// </summary>
        public EProfileAWSDataFlag m_awsDataStatus    { get; private set; }
        public EProfileLoadingFlag m_loadingStatus    { get; private set; }
        /// <summary>
        /// Set when a load or conflict resolution starts, and DateTime.MinValue until then.
        /// </summary>
        public DateTime m_loadingTimestamp { get; private set; }

        public bool         m_adDisabled        { get; set; }
        public bool         m_starterPackPurchased { get; set; }

        /// <summary>
        /// Returns true only while the player owns none of the three starter-pack signals (the
        /// purchased flag or either model-set key) and IsTodayPassForDays has not yet reported the
        /// seven days from _starterPackStartTime as passed.
        /// </summary>
        public bool CanShowStarterPack()
        {
            bool starterPackWindowPassedAllowedDays = Utility.DateTimeUtility.IsTodayPassForDays(_starterPackStartTime, STARTER_PACK_DAYS);
            bool ownedSpecialCar = _purchaseSerializeInfo.m_buyModelSetKeys.Contains("Costume_A2_1");
            bool ownedSpecialBike = _purchaseSerializeInfo.m_buyModelSetKeys.Contains("Bike05");
            bool ownedAnyIAP = m_starterPackPurchased || ownedSpecialCar || ownedSpecialBike;

            return !ownedAnyIAP && !starterPackWindowPassedAllowedDays;
        }

        /// <summary>
        /// Worked example: a start time three days ago gives 7 - 3 = 4. There is no clamp, so once
        /// more than seven days have passed the result is negative.
        /// </summary>
        public int GetDaysLeftForStarterPack()
        {
            return STARTER_PACK_DAYS - Utility.DateTimeUtility.DaysSince(m_starterPackStartTime);
        }

        public DateTime m_starterPackStartTime 
        { 
            get 
            { 
                return _starterPackStartTime; 
            } 
            set 
            { 
                _starterPackStartTime = value;
            } 
        }

        public int         m_playCount      { get; set; }

        /// <summary>
        /// Bike level per frame key. GetBikeLevel adds a 0 entry for any key it has not seen.
        /// </summary>
        private Dictionary<string, int>                     _bikeLevelDict;
        /// <summary>
        /// Bonus amounts from the server's LoginBonus block. Reset does not clear it, so it keeps
        /// its entries until OnFinishedShowDailyBonus.
        /// </summary>
        public  Dictionary<string, int>                     m_loginBonusDict;
        private DateTime            _nextHeartGenerateTimestamp;
        
        /// <summary>
        /// Boosters used in the current run. IsBroosterAvailable rejects these, and
        /// OnFinishScoreSummary clears the set.
        /// </summary>
        private HashSet<EBroosterType>                      _activatedBroosters;
        private List<ETrick>                                _usingTricks;
        private List<ETrick>                                _ownTricks;

        /// <summary>
        /// Boosters the player paid for with pending nut coins, as opposed to the single ad-reward
        /// booster held in _rewardBrooster.
        /// </summary>
        private HashSet<EBroosterType>          _selectedBroosters;
        private EBroosterType                   _rewardBrooster;

        /// <summary>
        /// Cap for RefillHearts and IsHeartAtMax. AddHearts and SetHeartInfo do not apply it.
        /// </summary>
        private readonly int        HEART_MAXIMUM                   = 5;
        private readonly float      HEART_WAITING_TIME_IN_MINUTES   = 5.0f;

        private const int STARTER_PACK_DAYS = 7;

        /// <summary>
        /// Returns zero once the timestamp has passed, so callers never see a negative wait.
        /// SetNewHeartTime uses a zero result to tell that no countdown is running.
        /// </summary>
        public TimeSpan m_timeLeftTillNextHeart
        {
            get
            {
                int compareResult = _nextHeartGenerateTimestamp.CompareTo(DateTime.Now);
                if (compareResult < 0)
                {
                    return new TimeSpan(0, 0, 0, 0, 0);
                }
                else
                {
                    return _nextHeartGenerateTimestamp - DateTime.Now;
                }
            }
        }

        public DateTime m_nextHeartGenerateTimestamp { get { return _nextHeartGenerateTimestamp; } }

        public HashSet<EBroosterType> m_activatedBroosters { get { return _activatedBroosters; } }
        public List<ETrick>           m_usingTricks        { get { return _usingTricks; } }
        public List<ETrick>           m_ownTricks          { get { return _ownTricks; } }
        public HashSet<EBroosterType> m_usingBroosters       { get { return _selectedBroosters; } }
        /// <summary>
        /// These getters cast the ObscuredInt fields below to plain int, and the private setters
        /// write back into them.
        /// </summary>
        public int                  m_heartCount        { get { return (int)_heartCount; } }
        public int                  m_currentLevel      { get { return (int)_currentLevel; } private set { _currentLevel = value; } }
        public int                  m_currentXP         { get { return (int)_currentXP; } private set { _currentXP = value; } }
        public int                  m_currentScoreLevel { get { return (int)_currentScoreLevel; } private set { _currentScoreLevel = value; } }
        public int                  m_currentTrickTimeLevel { get { return (int)_currentTrickTimeLevel; } private set { _currentTrickTimeLevel = value; } }
        public int                  m_currentEnergyLevel { get { return (int)_currentEnergyLevel; } private set { _currentEnergyLevel = value; } }
        
        /// <summary>
        /// Raw stored balance, before selected boosters are taken off. SerializeJson saves this
        /// value and ConsumeCoins checks against it.
        /// </summary>
        public uint                  m_nutCoinWithoutPendingTransaction { get { return (uint)_playerMoney.m_playerNutCoin; }}
        /// <summary>
        /// Spendable balance, which is the stored coins minus the pending booster amount. The
        /// private setter writes the stored balance directly, so DeserializeJson's "Coin" value
        /// replaces the raw amount.
        /// </summary>
        public uint                  m_nutCoin           { get { return (uint)_playerMoney.m_playerNutCoin - _pendingTransactionNutCoin; } private set { _playerMoney.m_playerNutCoin = value; } }
        public uint                  m_wrenchCoin        { get { return (uint)_playerMoney.m_playerWrenchCoin; } private set { _playerMoney.m_playerWrenchCoin = value; } }

        private ObscuredInt _heartCount;
        private ObscuredInt _currentLevel;
        private ObscuredInt _currentXP;
        private ObscuredInt _currentScoreLevel;
        private ObscuredInt _currentTrickTimeLevel;
        private ObscuredInt _currentEnergyLevel;

        /// <summary>
        /// Sum of the nut prices of the boosters in _selectedBroosters. BuyBroosterItem adds to it,
        /// and UnBuyBroosterItem, RecheckCoinsUsedForBrooster and Reset lower it or set it to zero.
        /// </summary>
        private uint _pendingTransactionNutCoin;
        private DateTime _starterPackStartTime;

        private PlayerVirtualMoney _playerMoney;
        private PurchaseSerializeInfo _purchaseSerializeInfo;
        private AWS.AWSElasticBeanStalk _awsElasticBeanStalk;
        private GameOnlineManager _gameOnlineManager;

        /// <summary>
        /// Starts a fresh profile with full hearts, every level at 1, zero XP, TRICK6 and TRICK7 in
        /// the trick slots and the starter-pack clock at now. The loading timestamp is
        /// DateTime.MinValue until a load begins.
        /// </summary>
        public PlayerProfileGamePlayInfo( PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, AWS.AWSElasticBeanStalk awsElasticBeanStalk, GameOnlineManager gameOnlineManager )
        {
            _playerMoney = playerMoney;
            _awsElasticBeanStalk = awsElasticBeanStalk;
            _gameOnlineManager = gameOnlineManager;

            _bikeLevelDict              = new Dictionary<string, int>();
            _selectedBroosters          = new HashSet<EBroosterType>();
            _activatedBroosters         = new HashSet<EBroosterType>();
            _purchaseSerializeInfo      = purchaseSerializeInfo;
            m_loginBonusDict             = new Dictionary<string, int>();
            _usingTricks                = new List<ETrick>();
            _ownTricks                  = new List<ETrick>();
            _nextHeartGenerateTimestamp = DateTime.Now;
            _pendingTransactionNutCoin    = 0;
            _heartCount                 = HEART_MAXIMUM;
            m_awsDataStatus             = EProfileAWSDataFlag.NONE;
            m_loadingStatus             = EProfileLoadingFlag.NO_LOADING;

            m_currentLevel              = 1;
            m_currentScoreLevel         = 1;
            m_currentEnergyLevel        = 1;
            m_currentTrickTimeLevel     = 1;
            m_starterPackStartTime      = DateTime.Now;

            _usingTricks.Add(ETrick.TRICK6);
            _usingTricks.Add(ETrick.TRICK7);
            m_currentXP                 = 0;
            m_loadingTimestamp          = DateTime.MinValue;
            m_playCount                 = 0;
        }

        /// <summary>
        /// Stores both values as given, with no clamping. DeserializeJson calls it after reading
        /// HeartCount and NextHeartTimestamp.
        /// </summary>
        public void SetHeartInfo( int heartCount, DateTime nextHeartDateTime )
        {
            _heartCount = heartCount;
            _nextHeartGenerateTimestamp = nextHeartDateTime; 
        }

        /// <summary>
        /// A booster counts as available if it was bought or is the ad reward, but only until it is
        /// activated in the current run.
        /// </summary>
        public bool IsBroosterAvailable( EBroosterType brooster )
        {
            return (_selectedBroosters.Contains( brooster ) || _rewardBrooster == brooster) && !_activatedBroosters.Contains( brooster );
        }

        public bool IsBroosterAdReward( EBroosterType broosterType )
        {
            return _rewardBrooster == broosterType;
        }

        public bool IsBroosterUserSelected( EBroosterType brooster )
        {
            return _selectedBroosters.Contains( brooster );
        }

        public bool IsBroosterActivated( EBroosterType brooster )
        {
            return _activatedBroosters.Contains( brooster );
        }

        public bool IsHeartAtMax()
        {
            return m_heartCount >= HEART_MAXIMUM;
        }

        /// <summary>
        /// Adds without capping, so the count can go above HEART_MAXIMUM, which IsHeartAtMax still
        /// reports as at max.
        /// </summary>
        public void AddHearts( int num )
        {
            _heartCount += num;
        }

        /// <summary>
        /// Moves the timestamp forward five minutes for each interval that has already ended,
        /// stopping at the cap. Example: 2 hearts with the timestamp 12 minutes ago gives three
        /// steps (-12 to -7, -7 to -2, -2 to +3), so 3 hearts are added and the count reaches 5. If
        /// the cap stops the loop first, the timestamp can stay in the past.
        /// </summary>
        public void RefillHearts()
        {
            int heartsToAdd = 0;
            while( DateTime.Now > _nextHeartGenerateTimestamp && (heartsToAdd + m_heartCount) < HEART_MAXIMUM )
            {
                _nextHeartGenerateTimestamp = _nextHeartGenerateTimestamp.AddMinutes( HEART_WAITING_TIME_IN_MINUTES );
                ++heartsToAdd;
            }
            _heartCount += heartsToAdd;
            SetNewHeartTime();
        }

        /// <summary>
        /// Returns false without changing anything when there are no hearts. Otherwise it takes one
        /// heart and starts a countdown if none is running.
        /// </summary>
        public bool ConsumeHeart()
        {
            if ( _heartCount <= 0  )
            {
                return false;
            }
            _heartCount -= 1;
            SetNewHeartTime();
            return true;
        }

        /// <summary>
        /// Starts a new five-minute countdown only when hearts are below max and the previous
        /// timestamp has passed, so a countdown already running is not pushed back. This is why a
        /// stale timestamp left at max is replaced on the next ConsumeHeart.
        /// </summary>
        private void SetNewHeartTime()
        {
            if ( IsHeartAtMax() == false )
            {
                if ( m_timeLeftTillNextHeart.TotalSeconds <= 0 )
                {
                    _nextHeartGenerateTimestamp = DateTime.Now.AddMinutes( HEART_WAITING_TIME_IN_MINUTES );
                }
            }
        }

        /// <summary>
        /// Returns progress, both coin balances, booster choices and hearts to their defaults. Bike
        /// levels, tricks, the login bonus, the reward booster, starter-pack data and the heart
        /// timestamp are left as they are.
        /// </summary>
        public void Reset()
        {
            m_currentXP             = 0;
            m_currentLevel          = 1;
            m_currentEnergyLevel    = 1;
            m_currentTrickTimeLevel = 1;
            m_currentScoreLevel     = 1;
            _playerMoney.m_playerNutCoin   = 0;
            _playerMoney.m_playerWrenchCoin = 0;
            _pendingTransactionNutCoin = 0;

            _activatedBroosters.Clear();
            _selectedBroosters.Clear();
            m_playCount             = 0;
            _heartCount             = HEART_MAXIMUM;
        }

        /// <summary>
        /// Clears the user id before resetting, so the profile no longer matches the signed-in user
        /// in SaveGamePlayInfoAWS.
        /// </summary>
        public void UnloadGameplayInfo()
        {
            m_userId = null;

            Reset();
        }

        /// <summary>
        /// Adds the XP, then levels up for as long as GetXPLeftToNextLevel returns zero or less,
        /// carrying the excess over as the new level's XP. Example: if a call returns -20, the
        /// level goes up by one, XP becomes 20 and the check runs again at the new level. A result
        /// of exactly 0 levels up with XP 0 and ends the loop.
        /// </summary>
        public void AddXP( int xpValue, out bool leveledUp )
        {
            m_currentXP += xpValue;

            leveledUp = false;
            int xpLeftToNextLevel = -1;
            while( xpLeftToNextLevel < 0 )
            {
                xpLeftToNextLevel = PlayerProgressionInfo.GetXPLeftToNextLevel( m_currentLevel, m_currentXP );
                if( xpLeftToNextLevel <= 0 ) // Leveled up
                {   
                    m_currentLevel++;
                    m_currentXP = Mathf.Abs( xpLeftToNextLevel );
                    leveledUp = true;
                }
            }
        }

        /// <summary>
        /// Takes the price off the pending amount, stopping at zero rather than wrapping the uint.
        /// It logs an uncheck event and removes the selection, whether or not the booster was
        /// selected.
        /// </summary>
        public void UnBuyBroosterItem( int priceTier, EBroosterType broosterType )
        {
            uint nutCoinPrice = VirtualEconomicManager.GetNutsPrice( priceTier );
            if( _pendingTransactionNutCoin >= nutCoinPrice )
            {
                _pendingTransactionNutCoin -= nutCoinPrice;
            }
            else
            {
                _pendingTransactionNutCoin = 0;
            }
            GameAnalyticsSDK.Events.GA_Design.NewEvent( "BoostUnCheck:" + broosterType );
            _selectedBroosters.Remove( broosterType );
        }

        /// <summary>
        /// Checks the price against the spendable balance, which already nets out earlier
        /// selections, and refuses a booster that is already selected. On success it only records
        /// the price as pending and deducts no coins.
        /// </summary>
        public bool BuyBroosterItem( int priceTier, EBroosterType broosterType )
        {
            uint nutCoinPrice = VirtualEconomicManager.GetNutsPrice( priceTier );
            if( m_nutCoin < nutCoinPrice )
            {
                return false;
            }
            if( _selectedBroosters.Contains( broosterType ) )
            {
                return false;
            }
            GameAnalyticsSDK.Events.GA_Design.NewEvent( "BoostCheck:" + broosterType );
            _pendingTransactionNutCoin += nutCoinPrice;
            _selectedBroosters.Add( broosterType );
            return true;
        }

        /// <summary>
        /// Stores the single ad-reward booster. IsBroosterAvailable treats it like a bought one
        /// until it is activated.
        /// </summary>
        public void SetBroosterReward( EBroosterType broosterType )
        {
            _rewardBrooster = broosterType;
        }

        public EBroosterType GetBroosterReward()
        {
            return _rewardBrooster;
        }

        /// <summary>
        /// If the stored balance has dropped below the pending amount, for example after a load or
        /// a coin deduction, every booster selection is dropped and the pending amount is set to
        /// zero.
        /// </summary>
        public void RecheckCoinsUsedForBrooster()
        {
            if( m_nutCoinWithoutPendingTransaction < _pendingTransactionNutCoin )
            {
                _selectedBroosters.Clear();
                _pendingTransactionNutCoin = 0;
            }
        }

		/// <summary>
		/// Each upgrade costs the price of the next level and is checked against the spendable
		/// balance. ConsumeCoins then takes the cost from the stored balance before the level goes
		/// up and the business and design events are logged.
		/// </summary>
		public bool UpgradeScoreItem()
		{
			int coinCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel( m_currentScoreLevel + 1);
			if( coinCost <= m_nutCoin ) // Can buy this item
			{
				ConsumeCoins( (uint)coinCost );
				m_currentScoreLevel++;
                GameAnalyticsSDK.Events.GA_Business.NewEvent(currency: "Coin", amount: coinCost, itemType: "Upgrade", itemId: "SCore", cartType: "GameplayCart");
                GameAnalyticsSDK.Events.GA_Design.NewEvent("ScoreLevel:" + m_currentScoreLevel);
                return true;
			}
			return false;
		}

		public bool UpgradeEnergy()
		{
			int coinCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel( m_currentEnergyLevel + 1 );
			if( coinCost <= m_nutCoin ) // Can buy this item
			{
				ConsumeCoins( (uint)coinCost );
				m_currentEnergyLevel++;
                GameAnalyticsSDK.Events.GA_Business.NewEvent(currency: "Coin", amount: coinCost, itemType: "Upgrade", itemId: "Energy", cartType: "GameplayCart");
                GameAnalyticsSDK.Events.GA_Design.NewEvent("EnergyLevel:" + m_currentEnergyLevel);
                return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the same cost rule as the other two upgrades, but sends no analytics events.
		/// </summary>
		public bool UpgradeTrickTime()
		{
			int coinCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(m_currentTrickTimeLevel + 1);
			if( coinCost <= m_nutCoin ) // Can buy this item
			{
				ConsumeCoins( (uint)coinCost );
				m_currentTrickTimeLevel++;
                return true;
			}
			return false;
		}

		public void SetBikeLevel( string frameKey, int level ) 
		{ 
			_bikeLevelDict[ frameKey ] = level; 
		}

        /// <summary>
        /// An unknown key is added with level 0 before returning. This means reading a level also
        /// adds the key to the BikeLevelList that gets saved.
        /// </summary>
        public int GetBikeLevel( string frameKey )
        {
			if( _bikeLevelDict.ContainsKey( frameKey ) ) { return _bikeLevelDict[ frameKey ]; }
			else 
			{ 
				_bikeLevelDict[ frameKey ] = 0;
                return 0; 
			}
        }

        public void OnActivatedBrooster( EBroosterType broosterType )
        {
            _activatedBroosters.Add( broosterType );
        }

        public void OnFinishedShowDailyBonus()
        {
            m_loginBonusDict.Clear();
            m_loginBonusType = string.Empty;
        }

        /// <summary>
        /// After a run, first drops selections the balance can no longer cover. Then it clears the
        /// reward booster if it was used, which has to happen before the activated set is cleared,
        /// because that set is what shows the use. Finally it clears the set so the next run starts
        /// with nothing activated.
        /// </summary>
        public void OnFinishScoreSummary()
        {
            RecheckCoinsUsedForBrooster();

            if( _activatedBroosters.Contains( _rewardBrooster ) )
            {
                _rewardBrooster = EBroosterType.EBT_NONE;
            }
            _activatedBroosters.Clear();
        }

        /// <summary>
        /// Adds both amounts straight to the stored balances, with no cap.
        /// </summary>
        public void AddCoins( uint nutCoin, uint wrenchCoin )
        {
            _playerMoney.m_playerNutCoin += nutCoin;
            _playerMoney.m_playerWrenchCoin += wrenchCoin;
        }

        /// <summary>
        /// Takes the amount from the stored balance, ignoring any pending booster amount, and sets
        /// the balance to zero if the amount is larger.
        /// </summary>
        public void ConsumeCoins( uint coinCount )
        {
            if( m_nutCoinWithoutPendingTransaction < coinCount )
            {
                _playerMoney.m_playerNutCoin = 0;
            }
            else
            {
                _playerMoney.m_playerNutCoin -= coinCount;
            }
        }

        /// <summary>
        /// Takes the amount from the wrench balance, or sets the balance to zero if the amount is
        /// larger.
        /// </summary>
        public bool ConsumeWrenches( uint wrenchCoin )
        {
            if( m_wrenchCoin < wrenchCoin )
            {
                _playerMoney.m_playerWrenchCoin = 0;
            }
            else
            {
                _playerMoney.m_playerWrenchCoin -= wrenchCoin;
            }
            return false;
        }

        /// <summary>
        /// Resets before parsing, so fields absent from the response fall back to defaults. After
        /// an error the profile stays reset, and m_awsDataStatus keeps the NONE that
        /// LoadGamePlayInfoAWS set. Subscribers receive the error, both flags and this profile.
        /// </summary>
        private void OnGetGamePlayInfo( AWSElasticReponse res )
        {
            Reset();
            m_loadingStatus = EProfileLoadingFlag.NO_LOADING;
            if( String.IsNullOrEmpty( res.m_error ) )
            {
                m_awsDataStatus = EProfileAWSDataFlag.GAMEPLAY_INFO;
                Dictionary< string, object > jsonDict = JsonReader.Deserialize( res.m_text ) as Dictionary< string, object >;
                DeserializeJson( jsonDict );
            }
            if( me_onFinishLoadingGamePlayInfo != null )
            {
                me_onFinishLoadingGamePlayInfo( res.m_error, m_awsDataStatus, m_loadingStatus, this );
            }
        }

        /// <summary>
        /// Builds the message only when something is subscribed. It is null on success,
        /// "ERR-CODE:code" with ", ERR-MSG:msg" appended when a message exists, and a fixed text
        /// when no error code came back.
        /// </summary>
        private void OnFinishSaveGamePlayInfo( AWSElasticReponse res )
        {
            if( me_onFinishSaveGamePlayInfo != null )
            {
                string errorMessage = null;

                if( String.IsNullOrEmpty( res.m_error ) )
                {
                    errorMessage = null;
                }
                else
                {
                    if( res.m_errCode != null )
                    {
                        errorMessage = "ERR-CODE:" + res.m_errCode;
                        if( res.m_errMsg != null )
                        {
                            errorMessage += ", ERR-MSG:" + res.m_errMsg;
                        }
                    }
                    else
                    {
                        errorMessage = "Undertermine Error";
                    }
                }
                me_onFinishSaveGamePlayInfo.Invoke( errorMessage );
            }
        }

        /// <summary>
        /// Marks the profile as loading without sending any request. OnFinishResolveConflict
        /// completes it with JSON the caller has already parsed.
        /// </summary>
        public void OnStartResolveConfict( string userId )
        {
			m_userId = userId;
            m_awsDataStatus = EProfileAWSDataFlag.NONE;
            m_loadingStatus = EProfileLoadingFlag.LOADING_GAMEPLAY_INFO;
            m_loadingTimestamp = DateTime.Now;
        }

        /// <summary>
        /// Always resets first, so on an error the profile is left at defaults with the data flag
        /// NONE. On success the JSON is applied and the flag becomes GAMEPLAY_INFO.
        /// </summary>
        public void OnFinishResolveConflict( string error, Dictionary< string, object > jsonDict )
        {
            m_loadingStatus = EProfileLoadingFlag.NO_LOADING;

			Reset();

            if( String.IsNullOrEmpty( error ) )
            {
                DeserializeJson( jsonDict );
                m_awsDataStatus = EProfileAWSDataFlag.GAMEPLAY_INFO;
            }
            else
            {
                m_awsDataStatus = EProfileAWSDataFlag.NONE;
            }
        }

        /// <summary>
        /// Sets the flags and timestamp before sending, so anything polling sees the load in
        /// progress. The credentials are the signed-in user's, while profile_id is the requested
        /// id. The local player goes through "/login" and other players through
        /// "/getPlayerProfile", and both answers go to OnGetGamePlayInfo.
        /// </summary>
        public void LoadGamePlayInfoAWS( string userId, bool isForLocalPlayer )
        {
            m_userId     = userId;
            m_loadingTimestamp = DateTime.Now;
            m_loadingStatus = EProfileLoadingFlag.LOADING_GAMEPLAY_INFO;
            m_awsDataStatus = EProfileAWSDataFlag.NONE;

            Dictionary< string, string > parameterDict = new Dictionary<string, string>();
            parameterDict[ "user_id" ] = _gameOnlineManager.m_gameUserID;
            parameterDict[ "access_token" ] = _gameOnlineManager.GetSessionToken();
            parameterDict[ "profile_id" ] = m_userId;

            if( isForLocalPlayer )
            {
                _awsElasticBeanStalk.API( "/login", parameterDict, OnGetGamePlayInfo );
            }
            else
            {
                _awsElasticBeanStalk.API( "/getPlayerProfile", parameterDict, OnGetGamePlayInfo );
            }
        }

        /// <summary>
        /// Sends only when this profile belongs to the signed-in user, so a loaded profile of
        /// another player is never saved. The second user's id and token are added only when that
        /// id is set.
        /// </summary>
        public void SaveGamePlayInfoAWS()
        {
            if( _gameOnlineManager.m_gameUserID == m_userId )
            {
                Dictionary< string, string > parameterDict = new Dictionary<string, string>();
                parameterDict[ "user_id" ]      = m_userId;
                parameterDict[ "access_token" ] = _gameOnlineManager.GetSessionToken();

                // Also send the second player info
                if( _gameOnlineManager.m_secondGameUserID != null )
                {
                    parameterDict[ "second_user_id" ] = _gameOnlineManager.m_secondGameUserID;
                    parameterDict[ "second_access_token" ] = _gameOnlineManager.GetSecondSessionToken();
                }

                Dictionary< string, object > saveInfo = SerializeJson();

                _awsElasticBeanStalk.API( "/savePlayerProfile", parameterDict, saveInfo, OnFinishSaveGamePlayInfo );
            }
        }

        /// <summary>
        /// Builds the save payload. "Coin" holds the stored nut balance without the pending amount
        /// taken off, "Diamond" holds the wrench balance and "HealthLevel" holds the energy level.
        /// </summary>
        public Dictionary< string, object > SerializeJson()
        {
            Dictionary< string, object > result = new Dictionary<string, object>();

            result.Add( "BikeLevelList", _bikeLevelDict );
            result.Add( "Level", m_currentLevel );
            result.Add( "XP", m_currentXP );

            result.Add( "Coin", m_nutCoinWithoutPendingTransaction );
            result.Add( "Diamond", m_wrenchCoin );

            result.Add( "ScoreLevel", m_currentScoreLevel );
            result.Add( "HealthLevel", m_currentEnergyLevel );
            result.Add( "TrickTimeLevel", m_currentTrickTimeLevel );

            Dictionary< string, object > specialInfo = new Dictionary< string, object >();
            specialInfo.Add( "AdDisabled", m_adDisabled );
            specialInfo.Add( "StarterPack", m_starterPackPurchased );

            // Always store in ISO8601
            specialInfo.Add( "StarterPackStartTime", m_starterPackStartTime.ToUniversalTime().ToString( "yyyy-MM-ddTHH:mm:ss.fffZ" ) );
            result.Add( "SpecialInfo", specialInfo );

            result.Add( "HeartCount", m_heartCount );
            // Both timestamps are written as UTC ISO 8601 with milliseconds. DateTime.TryParse in
            // DeserializeJson reads the trailing Z and converts them back to local time.
            result.Add( "NextHeartTimestamp", m_nextHeartGenerateTimestamp.ToUniversalTime().ToString( "yyyy-MM-ddTHH:mm:ss.fffZ" ) );
            result.Add( "PurchaseInfo", _purchaseSerializeInfo.SerializeJson() );
            result.Add( "TrickSlots", _usingTricks );
            result.Add( "OwnTricks", _ownTricks );
            result.Add( "PlayCount", m_playCount );

            // ProfileName is only included when an online manager was supplied.
            if ( _gameOnlineManager != null )
                result.Add( "ProfileName", _gameOnlineManager.GetUserName() );

            return result;
        }

        /// <summary>
        /// Only the keys that are present are applied, and callers reset first. Levels read in are
        /// raised to at least 1, while XP is taken as given.
        /// </summary>
        public void DeserializeJson( Dictionary< string, object > jsonDict )
        {
            if( jsonDict.ContainsKey( "BikeLevelList" ) )
            {
                Dictionary< string, object > bikeLevelDict = jsonDict[ "BikeLevelList" ] as Dictionary< string, object >;
                foreach( var val in bikeLevelDict )
                {
                    int level = Convert.ToInt32( val.Value );
                    SetBikeLevel( val.Key, level );
                }
            }

            if( jsonDict.ContainsKey( "Level" ) )
            {
                int level = Convert.ToInt32( jsonDict[ "Level" ] );
                m_currentLevel = Math.Max( level, 1 );
            }

            if( jsonDict.ContainsKey( "ScoreLevel" ) )
            {
                int scoreLevel = Convert.ToInt32( jsonDict[ "ScoreLevel" ] );
                m_currentScoreLevel = Math.Max( scoreLevel, 1 );
            }

            if( jsonDict.ContainsKey( "HealthLevel" ) )
            {
                int healthLevel = Convert.ToInt32( jsonDict[ "HealthLevel" ] );
                m_currentEnergyLevel = Math.Max( healthLevel, 1 );
            }

            if( jsonDict.ContainsKey( "TrickTimeLevel" ) )
            {
                int trickTimeLevel = Convert.ToInt32( jsonDict[ "TrickTimeLevel" ] );
                m_currentTrickTimeLevel = Math.Max( trickTimeLevel, 1 );
            }

            if( jsonDict.ContainsKey( "XP" ) )
            {
                m_currentXP = Convert.ToInt32( jsonDict[ "XP" ] );
            }

            // These three are set to defaults before SpecialInfo is read, so a payload without
            // that block clears the ad and starter-pack flags and restarts the starter-pack
            // window.
            m_adDisabled = false;
            m_starterPackPurchased = false;
            m_starterPackStartTime = DateTime.Now;

            if( jsonDict.ContainsKey( "SpecialInfo" ) )
            {
                Dictionary< string, object > specialInfo = jsonDict["SpecialInfo"] as Dictionary< string, object >;

                if( specialInfo.ContainsKey( "AdDisabled" ) && specialInfo[ "AdDisabled" ] is bool )
                {
                    m_adDisabled = (bool)specialInfo[ "AdDisabled" ];
                }

                if( specialInfo.ContainsKey( "StarterPack" ) && specialInfo[ "StarterPack" ] is bool )
                {
                    m_starterPackPurchased = (bool)specialInfo[ "StarterPack" ];
                }

                if( specialInfo.ContainsKey( "StarterPackStartTime" ) )
                {
                    string dateString = (string)specialInfo[ "StarterPackStartTime" ];
                    // TryParse writes straight into the backing field. If parsing fails, the start
                    // time is set to now.
                    if( !DateTime.TryParse( dateString, out _starterPackStartTime ) )
                    {
                        m_starterPackStartTime = DateTime.Now;
                    }
                }
            }

            if( jsonDict.ContainsKey( "Coin" ) )
            {
                m_nutCoin = Convert.ToUInt32( jsonDict[ "Coin" ] );
            }

            if( jsonDict.ContainsKey( "Diamond" ) )
            {
                m_wrenchCoin = Convert.ToUInt32( jsonDict[ "Diamond" ] );
            }

            // Without the key, the next heart is due now. A string that does not parse leaves
            // DateTime.MinValue, as TryParse does on failure. A missing HeartCount means 0 hearts,
            // not a full set.
            DateTime heartTimestamp = DateTime.Now;
            if( jsonDict.ContainsKey( "NextHeartTimestamp" ) )
            {
                string dtString = Convert.ToString( jsonDict[ "NextHeartTimestamp" ] );
                DateTime.TryParse( dtString, out heartTimestamp );
            }

            int heartCount = 0;
            if( jsonDict.ContainsKey( "HeartCount" ) )
            {
                heartCount = Convert.ToInt32( jsonDict["HeartCount"] );
            }

            // The "type" entry gives the bonus type, and every other entry is stored as an integer
            // amount that overwrites any earlier value for that key.
            if ( jsonDict.ContainsKey("LoginBonus") ) // Have login bonus
            {
                Dictionary<string, object> loginBonusDict = jsonDict[ "LoginBonus" ] as Dictionary<string, object>;
                foreach( var item in loginBonusDict )
                {
                    if ( item.Key == "type" )
                    {
                        m_loginBonusType = Convert.ToString( item.Value );
                    }
                    else
                    {
                        if ( m_loginBonusDict.ContainsKey( item.Key ) )
                            m_loginBonusDict[ item.Key ] = Convert.ToInt32( item.Value );
                        else
                            m_loginBonusDict.Add( item.Key, Convert.ToInt32( item.Value ) );
                    }

                }
            }
            SetHeartInfo( heartCount, heartTimestamp );

			if( jsonDict.ContainsKey( "PurchaseInfo" ) && jsonDict[ "PurchaseInfo" ] is Dictionary< string, object > )
			{
				_purchaseSerializeInfo.DeserializeJson( jsonDict[ "PurchaseInfo" ] as Dictionary< string, object > );	
			}

            // The slots are replaced only when at least two names arrive, and only the first two
            // are used. Enum.Parse throws for a name that is not an ETrick.
            if ( jsonDict.ContainsKey( "TrickSlots" ) && jsonDict[ "TrickSlots" ] is string[] )
            {
                string[] usingTricks = jsonDict[ "TrickSlots" ] as string[];
                if ( usingTricks != null && usingTricks.Length >= 2 )
                {
                    _usingTricks.Clear();
                    _usingTricks.Add( (ETrick)Enum.Parse( typeof( ETrick ), usingTricks[ 0 ] ) );
                    _usingTricks.Add( (ETrick)Enum.Parse( typeof( ETrick ), usingTricks[ 1 ] ) );
                }
            }

            // The owned list is cleared and rebuilt from the array, so an empty array leaves no
            // owned tricks.
            if ( jsonDict.ContainsKey( "OwnTricks" ) && jsonDict[ "OwnTricks" ] is string[] )
            {
                _ownTricks.Clear();
                string[] ownTricks = jsonDict[ "OwnTricks" ] as string[];
                if ( ownTricks != null )
                {
                    for ( int i = 0; i < ownTricks.Length; ++i )
                        _ownTricks.Add( (ETrick)Enum.Parse( typeof( ETrick ), ownTricks[ i ] ) );
                }
            }

            if( jsonDict.ContainsKey( "PlayCount" ) ) 
            { 
                m_playCount = Convert.ToInt32( jsonDict[ "PlayCount" ] ); 
            }
        }

		/// <summary>
		/// Raised by OnGetGamePlayInfo and OnFinishSaveGamePlayInfo once a backend call returns,
		/// and skipped when nothing is subscribed.
		/// </summary>
		public event OnFinishLoadGamePlayInfo me_onFinishLoadingGamePlayInfo;
        public event OnFinishSaveGameplayInfo me_onFinishSaveGamePlayInfo;
    }
}
