/*
 * Builds the game's shared services, keeps them in static fields and hands them out through static
 * getters. The static constructor runs once, before any static member is first used. It wires the
 * core services in dependency order: configuration, AWS clients, server asset manager, online
 * manager, leaderboard, profile manager, purchase manager, trick data, review manager, UI helper,
 * scene manager and ad network center. Many services are components on GameObjects that are kept
 * across scene loads. Other services are created on their first getter call and then cached, so
 * repeated calls return the same instance.
 */
namespace Fenrivel.Factory
{
    using System;
    using Fenrivel.AdNetwork;
    using Fenrivel.AssetOnServer;
    using Fenrivel.AWS;
    using Fenrivel.BikePlayer.Profile;
    using Fenrivel.Config;
    using Fenrivel.Customization;
    using Fenrivel.GameReview;
    using Fenrivel.GameService;
    using Fenrivel.HUD;
    using Fenrivel.IGP;
    using Fenrivel.IGP.IAP;
    using Fenrivel.IGP.VirtualEconomic;
    using Fenrivel.Online;
    using Fenrivel.Scene;
    using Fenrivel.Setting;
    using Fenrivel.Utility;
    using GoogleMobileAds.Api;
    using Fenrivel.Trick;
    using Fenrivel.Facebook;
    using Fenrivel.Admob;
    using UnityEngine;

    public static class ApplicationFactory 
    {
        #region Private Value
        private static CustomizeAssetCollection _customizeAssetCollection;
        private static ShopItemAssetCollection _shopItemAssetCollection;
        private static IRealTimeData _irealTimeData;
        private static InGamePurchaseManager _inGamePurchaseManager;
        private static ProfileManager _profileManager;
        private static SceneManager _sceneManager;
        private static MTBAudioSettingContainer _audioSetting;
        private static GameSettingManager _gameSettingManager;
        private static MonoCallback _monoCallBack;
        private static OnlineLeaderboardManager _facebookLeaderboardManager;
        private static AWSElasticBeanStalk _awsElasticBeanStalk;
        private static GameServiceManager _gameServiceManager;
        private static LocalScore _localScore;
        private static TrickDataManager _trickDataManager;
        private static GameReviewManager _gameReviewManager;
        private static AchievementTracker _achievementTracker;
        private static NGUIHelper _nguiHelper;
        private static BannerView _banner;
        private static AWSS3 _awss3;
		private static AWSCredentials _awsCredentials;
        private static AssetOnServerManager _assetOnServerManager;
        private static GameConfig _config;
        private static GameOnlineManager _gameOnlineManager;
        private static AdNetworkCenter _adNetworkCenter;
        #endregion

        #region Readonly variable
        public static readonly string REMOVE_AD_ID = "com.lorroria.xcitemountainbike.removeadvert";
        #endregion

        #region Constructor
        static ApplicationFactory()
        {
            // Despite its name, this object carries the OnlineLeaderboardManager component added
            // below, and it is kept across scene loads.
            GameObject facebookManager = new GameObject("FacebookManager");


            // Must run first, because every later setup step reads _config.
            SetUpConfig();
            // Creates _awss3, which the next call passes to the asset-on-server manager, so these
            // two calls must stay in this order.
            SetUpAmazon(_config.m_awsConfig);
            SetUpAssetOnServer(_config.m_assetOnServerConfig, _awss3, GetMonoCallback());
            // Creates _gameOnlineManager, which both the leaderboard and the profile manager below
            // receive.
            SetUpGameOnlineManager();

            // Initialize needs the online manager and the Elastic Beanstalk client, so it has to
            // follow the setup calls above.
            _facebookLeaderboardManager = (OnlineLeaderboardManager)facebookManager.AddComponent(typeof(OnlineLeaderboardManager));
            _facebookLeaderboardManager.Initialize(_gameOnlineManager, GetAWSElasticBeanStalk());

            GameObject.DontDestroyOnLoad(facebookManager);

            // The player starts with the nuts price for stage 1 in nuts and 5 wrenches.
            uint startingNutCoin = VirtualEconomicManager.GetNutsPrice(1);
            uint startingWrenchCoin = 5;
            // The same money and purchase-info instances go to both ProfileManager and
            // InGamePurchaseManager, so both work on one set of balances and purchase state.
            PlayerVirtualMoney playerVirtualMoney = new PlayerVirtualMoney(startingNutCoin, startingWrenchCoin);
            PurchaseSerializeInfo purchaseSerializeInfo = new PurchaseSerializeInfo();
            
            MonoCallback monoCallback = GetMonoCallback();
            AWSElasticBeanStalk elasticBeanStalk = GetAWSElasticBeanStalk();
            _profileManager = new ProfileManager(playerVirtualMoney, purchaseSerializeInfo, _gameOnlineManager, elasticBeanStalk, monoCallback);

            // Reuses a tagged purchase manager already in the scene; otherwise it creates one and
            // tags it so later lookups find it. FindGameObjectWithTag returns only an active
            // object.
            GameObject igp = GameObject.FindGameObjectWithTag("InGamePurchaseManager");
            if (igp != null)
            {
                _inGamePurchaseManager = (InGamePurchaseManager)igp.GetComponent(typeof(InGamePurchaseManager));
            }
            else
            {
                igp = new GameObject("InGamePurchaseManager", typeof(InGamePurchaseManager));
                igp.tag = "InGamePurchaseManager";
                _inGamePurchaseManager = (InGamePurchaseManager)igp.GetComponent(typeof(InGamePurchaseManager));
            }

            // Trick data
            _trickDataManager = new TrickDataManager();
            
            // Needs the owner profile from the ProfileManager built above.
            _inGamePurchaseManager.Initialize(playerVirtualMoney, purchaseSerializeInfo, _profileManager.m_ownerProfile, ApplicationFactory.GetCustomizeAssetCollection());
            // Must follow the purchase manager's Initialize, because it takes the virtual economic
            // manager from it.
            _trickDataManager.Initialize(_inGamePurchaseManager.m_virtualEconomicManager);

            // GetReviewSetting creates the game setting manager on first use, so the settings are
            // loaded at this point.
            SetUpGameReviewManager(_config.m_gameReviewConfig);
            SetUpNGUIHelper();
            // Called only so the scene manager is found or created now; the returned value is not
            // used.
            GetSceneManager();
            SetUpAdNetworkCenter();
        }

        /// <summary>
        /// Ads are turned off once the IAP provider reports any purchase at all, not a particular
        /// product. Calling this first runs the static constructor, so the purchase manager has
        /// been set.
        /// </summary>
        public static bool ShouldDisableAd()
        {
            IIAPProvider iapManager = ApplicationFactory.GetIAPManager();
            return iapManager.HasAnyPurchase();
        }
        #endregion

        #region Public Method
        public static AdNetworkCenter GetAdNetworkCenter()
        {
            return _adNetworkCenter;
        }

        public static GameConfig GetGameConfig()
        {
            return _config;
        }
        #endregion

        #region Private Method
        private static void SetUpConfig()
        {
            // Loads the proxy asset from a Resources path; the game config is the object that
            // proxy holds.
            ConfigProxy proxy = (ConfigProxy)Resources.Load("GameConfig/configProxy", typeof(ConfigProxy));
            _config = proxy.m_gameConfig;
        }

        private static void SetUpAdNetworkCenter()
        {
            GameObject adNetwork = new GameObject("AdNetworkCenter", typeof(AdNetworkCenter));
            GameObject.DontDestroyOnLoad(adNetwork);
            _adNetworkCenter = adNetwork.GetComponent<AdNetworkCenter>();
        }

        private static void SetUpAmazon(AWSConfig config)
        {
            // One persistent object carries both the AWS behaviour that both AWS clients receive
            // and the handler for authorization errors.
            GameObject directAwsGo                      = new GameObject("AWSGo", typeof(AWSMonoBehaviour), typeof(AWSAuthorizeErrorHandler));
            GameObject.DontDestroyOnLoad(directAwsGo);

            AWSMonoBehaviour awsMonoBehaviour           = (AWSMonoBehaviour)directAwsGo.GetComponent(typeof(AWSMonoBehaviour));

            _awsElasticBeanStalk                       = new AWSElasticBeanStalk(config, awsMonoBehaviour);

            AWSAuthorizeErrorHandler awsErrorHandler    = (AWSAuthorizeErrorHandler)directAwsGo.GetComponent(typeof(AWSAuthorizeErrorHandler));
            // The error handler is tied only to the Elastic Beanstalk client.
            awsErrorHandler.Initialize(_awsElasticBeanStalk);

            // The credentials are built from the key pair in the AWS config and shared by the S3
            // client and the credential getter.
            _awsCredentials                             = new AWSCredentials(config.m_accessKey, config.m_secretKey);
            _awss3                                      = new AWSS3(config.m_defaultRegion, _awsCredentials, awsMonoBehaviour);
        }

        private static void SetUpAssetOnServer(AssetOnServerConfig config, AWSS3 s3, MonoCallback monoCallback)
        {
            _assetOnServerManager = new AssetOnServerManager(config, s3, monoCallback);
        }
      
        /// <summary>
        /// Each call makes a new banner and replaces the stored reference. In development builds the
        /// device is added as a test device on the request.
        /// </summary>
        public static void ShowAdmobBanner()
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;

            // Uses the smart banner size, placed at the top of the screen, with the banner ID from
            // the AdMob config.
            _banner = new BannerView(_config.m_adMobConfig.m_bannerAdID, AdSize.SmartBanner, AdPosition.Top);
            AdRequest.Builder builder = new AdRequest.Builder();
            if (Debug.isDebugBuild)
            {
                builder.AddTestDevice(deviceID);
            }
            AdRequest request = builder.Build();
            _banner.LoadAd(request);

            _banner.AdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
            {
            };

            _banner.AdLoaded += (object sender, EventArgs args) =>
            {
                // Records an analytics design event each time the banner finishes loading.
                GameAnalyticsSDK.Events.GA_Design.NewEvent("Ad:Banner:Show:Admob");
            };
        }

        private static void SetUpNGUIHelper()
        {
            GameObject go = new GameObject("NGUIHelper");
            GameObject.DontDestroyOnLoad(go);
            _nguiHelper = (NGUIHelper)go.AddComponent(typeof(NGUIHelper));
        }

        private static void SetUpGameOnlineManager()
        {
            // The component added is SeaGameOnlineManager, stored as a GameOnlineManager.
            GameObject go = new GameObject("GameOnlineManager", typeof(SeaGameOnlineManager));
            GameObject.DontDestroyOnLoad(go);
            _gameOnlineManager = go.GetComponent<SeaGameOnlineManager>();
        }

        private static void SetUpGameReviewManager(GameReviewConfig config)
        {
            GameObject go = new GameObject("GameReviewManager", typeof(GameReviewManager));
            GameObject.DontDestroyOnLoad(go);

            _gameReviewManager = (GameReviewManager)go.GetComponent(typeof(GameReviewManager));
            GameReviewSetting setting = GetReviewSetting();
            // The review manager gets its config together with the saved review setting from the
            // game settings.
            _gameReviewManager.Initialize(config, setting);
        }

        private static void SetUpAdmobInterstitial()
        {
            GameObject go = new GameObject("AdmobInterstitial");
            GameObject.DontDestroyOnLoad(go);
            // Only adds the interstitial component; no field keeps a reference to it.
            go.AddComponent(typeof(BRINERIOAdmobInterstitial));
        }
        #endregion

        private static AWSConfig GetAWSConfig()
        {
            return _config.m_awsConfig;
        }

        public static AssetOnServerConfig GetAssetOnServerConfig()
        {
            return _config.m_assetOnServerConfig;
        }

        public static AchievementTracker GetAchievementTracker()
        {
            if (_achievementTracker == null)
            {
                // Created on first request and reused afterwards.
                _achievementTracker = new AchievementTracker();
            }
            return _achievementTracker;
        }

        public static TrickDataManager GetTrickDataManager()
        {
            return _trickDataManager;
        }

        public static GameServiceManager GetGameServiceManager()
        {
            if (_gameServiceManager == null)
            {
                // Authentication is requested only once, when the manager is first created.
                _gameServiceManager = new GameServiceManager();
                _gameServiceManager.Authenticate();
            }
            return _gameServiceManager;
        }

        public static AWSS3 GetAWSS3()
        {
            return _awss3;
        }
        public static AWSCredentials GetAWSCredential()
        {
            return _awsCredentials;
        }

        public static AWSElasticBeanStalk GetAWSElasticBeanStalk()
        {
            return _awsElasticBeanStalk;
        }
        public static AssetOnServerManager GetAssetOnServerManager()
        {
            return _assetOnServerManager;
        }

        public static ShopItemAssetCollection GetShopItemAssetCollection()
        {
            if (_shopItemAssetCollection == null)
            {
                _shopItemAssetCollection = new ShopItemAssetCollection();
            }
            
            return _shopItemAssetCollection;
        }

        public static CustomizeAssetCollection GetCustomizeAssetCollection()
        {
            if (_customizeAssetCollection == null)
            {
                _customizeAssetCollection = new CustomizeAssetCollection();
            }
            return _customizeAssetCollection;
        }

        public static IRealTimeData GetIRealTimeData()
        {
            if (_irealTimeData == null)
            {
                GameObject realTimeObj = new GameObject("IgnoreRealTimeGO", typeof(IgnoreTimeScaleDecorator));
                // Looks the component up through the IRealTimeData interface, so the
                // IgnoreTimeScaleDecorator added above must implement it.
                _irealTimeData = (IRealTimeData)realTimeObj.GetComponent(typeof(IRealTimeData));
                GameObject.DontDestroyOnLoad(realTimeObj);
                // DontSave keeps the object out of saved scenes.
                realTimeObj.hideFlags = HideFlags.DontSave;
            }
            return _irealTimeData;
        }

        private static InGamePurchaseManager GetIGPManager()
        {
            return _inGamePurchaseManager;
        }

        public static SceneManager GetSceneManager()
        {
            if (_sceneManager == null)
            {
                // Looks for a tagged scene manager first. A tagged object without the component
                // falls through to the creation of a new object.
                GameObject sceneManagerGO = GameObject.FindGameObjectWithTag("SceneManager");
                if (sceneManagerGO != null)
                {
                    _sceneManager = (SceneManager)sceneManagerGO.GetComponent(typeof(SceneManager));
                }

                if (_sceneManager == null)
                {
                    sceneManagerGO      = new GameObject("SceneManager");
                    sceneManagerGO.tag  = "SceneManager";
                    _sceneManager       = (SceneManager)sceneManagerGO.AddComponent(typeof(SceneManager));
                }
            }
            return _sceneManager;
        }

        /// <summary>
        /// The static constructor calls this before anything else does, so the first call there
        /// creates the object. The object is hidden in the hierarchy and kept across scene loads.
        /// </summary>
        public static MonoCallback GetMonoCallback()
        {
            if (_monoCallBack == null)
            {
                GameObject go = new GameObject("MonoCallback");
                _monoCallBack = (MonoCallback)go.AddComponent(typeof(MonoCallback));
                GameObject.DontDestroyOnLoad(go);
                go.hideFlags = HideFlags.HideInHierarchy;
            }
            return _monoCallBack;
        }

        public static IIAPProvider GetIAPManager()
        {
            // Returns null when no purchase manager is set.
            InGamePurchaseManager manager = GetIGPManager();
            if (manager != null)
            {
                return manager.m_iapManager;
            }
            return null;
        }

        public static VirtualEconomicManager GetVirtualEconomicManager()
        {
            InGamePurchaseManager manager = GetIGPManager();
            if (manager != null)
            {
                return manager.m_virtualEconomicManager;
            }
            return null;
        }

        public static BannerView GetAdMobBanner()
        {
            return _banner;
        }

        public static LocalScore GetLocalScore()
        {
            if (_localScore == null)
            {
                _localScore = new LocalScore();
            }
            return _localScore;
        }

        private static GameSettingManager GetGameSettingManager()
        {
            if (_gameSettingManager == null)
            {
                MonoCallback monoCallback = GetMonoCallback();
                // Settings are loaded from the default settings folder using the shared
                // MonoCallback. Every setting getter below goes through this single instance.
                _gameSettingManager = new GameSettingManager(SettingDefaultSavePathInfo.m_settingFolderPath, monoCallback);
            }
            return _gameSettingManager;
        }

        public static InputSetting GetInputSetting()
        {
            // Each setting getter reads from the one GameSetting, which creates the settings
            // manager on first use.
            return GetGameSetting().m_inputSetting;
        }

        public static GameSetting GetGameSetting()
        {
            return GetGameSettingManager().m_gameSetting;
        }

        public static GameOnlineManager GetGameOnlineManager()
        {
            return _gameOnlineManager;
        }

        public static MTBAudioSettingContainer GetAudioSetting()
        {
            return GetGameSetting().m_audioSetting;
        }

        public static GraphicsSetting GetGraphicSetting()
        {
            return GetGameSetting().m_graphicsSetting;
        }

        public static OtherSetting GetOtherSetting()
        {
            return GetGameSetting().m_otherSetting;
        }

        public static GameReviewSetting GetReviewSetting()
        {
            return GetGameSetting().m_gameReviewSetting;
        }

        public static GameReviewManager GetGameReviewManager()
        {
            return _gameReviewManager;
        }

        public static ProfileManager GetProfileManager()
        {
            return _profileManager;
        }

        public static PlayerProfile GetLocalPlayerProfile()
        {
            // The owner profile comes from the ProfileManager built in the static constructor.
            return _profileManager.m_ownerProfile;
        }

        public static OnlineLeaderboardManager GetOnlineLeaderboardManager()
        {
            // This leaderboard manager sits on the object named FacebookManager that the static
            // constructor creates.
            return _facebookLeaderboardManager;
        }

        public static FacebookManager GetFacebookManager()
        {
            // The Facebook manager is held by the online manager, not by a field of this class.
            return _gameOnlineManager.m_facebookManager;
        }

        public static AdcolonyConfig GetAdColonyConfig()
        {
            return _config.m_adColonyConfig;
        }

        public static ChartboostConfig GetChartboostConfig()
        {
            return _config.m_chartboostConfig;
        }

        public static NGUIHelper GetNGUIHelper()
        {
            return _nguiHelper;
        }
    }
}
