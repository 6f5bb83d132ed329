/*
 * Drives the main menu screen: Start wires button and currency-bar clicks to handlers, builds the
 * login popup manager and notice objects on the shared PopupManager, sets up the child panels and
 * enters the LEADERBOARD state. ChangeState is the only place _state changes. OnStateChange
 * activates the objects listed for the new state, deactivates those listed only for other states,
 * toggles the play and ready buttons, then raises me_onNewMainMenuStateChange. Update pumps the
 * notices and leaderboard each frame and maps Escape to closing the last popup, stepping back a
 * level, or returning to the title scene. Pressing play spends a heart and, after a short delay,
 * loads either the control-choice scene or the game scene behind a loading fade.
 */
using UnityEngine;
using System.Collections;
using Fenrivel.Factory;
using Fenrivel;
using Fenrivel.HUD.Loading;
using Fenrivel.Online;
using GameAnalyticsSDK.Events;
using Fenrivel.HUD.Setting;
using Fenrivel.Setting;
using Fenrivel.HUD.NewMainMenuHUD.ItemShop;
using System;
using Fenrivel.HUD.Online;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameLocalization;
using Fenrivel.Audios;
using Fenrivel.Scene;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.ContentNoticeHUD;
using Fenrivel.HUD.DailyBonus;
using Fenrivel.GoPlay;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuHUD : MonoBehaviour, INewMainMenu
    {
        /// <summary>
        /// Shared by every popup, notice and shop opened from this menu; Start initializes it
        /// before handing it to anything else.
        /// </summary>
        [SerializeField] private PopupManager               _popupManager;

        /// <summary>
        /// The serialized value is replaced in Start by an instance built from the other settings,
        /// this popup manager, the online manager and the Elastic Beanstalk client.
        /// </summary>
        [SerializeField] private GameLogInPopupManager      _gameLogInPopupManager;
        [SerializeField] private NewMainMenuLeaderboardHUD  _mainMenuLeaderboardHUD;
        [SerializeField] private OutfitterHUD               _outfitterHUD;

        [SerializeField] private ButtonCallBack             _settingButtons;
        /// <summary>
        /// Start hides this button when Everyplay is unsupported and subscribes its handler only
        /// when it is supported.
        /// </summary>
        [SerializeField] private ButtonCallBack             _everyplayButton;
        /// <summary>
        /// Visible only in LEADERBOARD; clicking it moves the menu to UPGRADE.
        /// </summary>
        [SerializeField] private ButtonCallBack             _readyButton;
        [SerializeField] private NewMainMenuBroostAndUpgradeManager         _broostAndUpgradePanel;
        [SerializeField] private TrickInventoryPanel         _trickInventoryPanel;
        [SerializeField] private TrickLessonLearnPanel _trickLessonLearnPanel;
        [SerializeField] private NewMainMenuProfile         _newMainMenuProfile;
 
        [SerializeField] private ButtonCallBack             _upgradeBackButton;
        [SerializeField] private ButtonCallBack             _outfitterBackButton;
        [SerializeField] private ButtonCallBack             _profileBackButton;
        [SerializeField] private ButtonCallBack             _outfitterButton;
        [SerializeField] private ButtonCallBack             _trickCustomizeBackButton;
        [SerializeField] private ButtonCallBack             _bikeShopButton;
        [SerializeField] private ButtonCallBack             _trickShopButton;

        /// <summary>
        /// Visible only in UPGRADE; clicking it tries to spend a heart and start the game.
        /// </summary>
        [SerializeField] private ButtonCallBack             _playButton;

        [SerializeField] private ButtonCallBack             _gameCenterButton;

        [SerializeField] private NewMainMenuHeartBar         _heartBar;

        [SerializeField] private NewMainMenuCoinBar         _coinBar;
        [SerializeField] private NewMainMenuDiamondBar      _diamondBar;

        [SerializeField] private LoadingSceneHUD            _loadingSceneHUD;
        [SerializeField] private NewMainMenuModelHUD        _modelHUD;
        

        /// <summary>
        /// One list of objects per state. An object may appear in several lists; OnStateChange
        /// keeps it active as long as it is listed for the new state.
        /// </summary>
        [SerializeField] private GameObject[]               _shownWithLeaderboardMode;
        [SerializeField] private GameObject[]               _shownWithUpgradeMode;
        [SerializeField] private GameObject[]               _showWithOutfitMode;
        [SerializeField] private GameObject[]               _showWithProfileMode;
        [SerializeField] private GameObject[]               _showWithTrickShopMode;
        [SerializeField] private GameObject[]               _showWithTrickInventoryMode;
        [SerializeField] private GameObject[]               _showWithTrickDeckMode;
        [SerializeField] private GameObject[]               _showWithTrickLearnMode;

        /// <summary>
        /// Created in Start only after a one-frame yield, so Update null-checks them for the frames
        /// before they exist.
        /// </summary>
        private DailyBonusNotice            _dailyBonusNotice;
        private ContentNotice               _contentNotice;
        private RedeemCodeNotice            _redeemCodeNotice;
        private GoPlayUnfullfilledItemNotice _goPlayUnfullfilledItemNotice;

        private ENewMainMenuState           _state;
        public RedeemCodeNotice             m_redeemCodeNotice { get { return _redeemCodeNotice;} }
        public GoPlayUnfullfilledItemNotice m_goPlayUnfullfilledItemNotice { get { return _goPlayUnfullfilledItemNotice; } }
        public ENewMainMenuState            m_state { get { return _state;}}
        /// <summary>
        /// Raised after the per-state objects have been toggled; OnDestroy clears all subscribers.
        /// </summary>
        public event Action<ENewMainMenuState>    me_onNewMainMenuStateChange;

        /// <summary>
        /// Runs as a coroutine. The steps before the yield happen on the first frame; the
        /// leaderboard, notices and panel setup, and the first state change happen a frame later,
        /// after Update has already run at least once.
        /// </summary>
        private IEnumerator Start()
        {
            _settingButtons.m_OnClick               += OnClickSettingButtons;
            _readyButton.m_OnClick                  += OnClickReadyButton;
            if (Everyplay.IsSupported())
            {
                _everyplayButton.m_OnClick              += OnClickEveryplayButton;
            }
            else
            {
                _everyplayButton.gameObject.SetActive(false);
            }

            
           // All four back buttons share one handler, and BackToPreviousState picks the target
           // from the current state.
           _upgradeBackButton.m_OnClick            += OnClickBackButton;
           _outfitterBackButton.m_OnClick          += OnClickBackButton;
           _trickCustomizeBackButton.m_OnClick     += OnClickBackButton;
           _profileBackButton.m_OnClick            += OnClickBackButton;

           _playButton.m_OnClick                   += OnClickPlayButton;

           _heartBar.m_onOpenHeartShop             += OnOpenHeartShop;

           _coinBar.m_onOpenCoinShop               += OnOpenCoinShop;
           _diamondBar.m_onOpenDiamondShop         += OnOpenDiamondShop;

           _outfitterButton.m_OnClick              += OnClickOutfitterButton;
           _bikeShopButton.m_OnClick               += OnClickBikeShopButton;

           _trickShopButton.m_OnClick              += OnClickTrickShopButton;
           _gameCenterButton.m_OnClick              += OnClickGameCenterButton;

            
            // Must run before the login popup manager and the notices receive _popupManager.
            _popupManager.Initialize();
            OtherSetting setting = ApplicationFactory.GetOtherSetting();
            GameOnlineManager gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
            _gameLogInPopupManager = new GameLogInPopupManager(setting, _popupManager, gameOnlineManager, 
                ApplicationFactory.GetAWSElasticBeanStalk());
            
            OnlineLeaderboardManager leaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();

            yield return null;
            LocalScore localScore = ApplicationFactory.GetLocalScore();

            
            ProfileManager profileManager = ApplicationFactory.GetProfileManager();
            _mainMenuLeaderboardHUD.Initialize(gameOnlineManager, leaderboardManager, _gameLogInPopupManager,
                profileManager, localScore);

            // The leaderboard reports a profile tap with its score object, which
            // OnClickShowProfile turns into the PROFILE state.
            _mainMenuLeaderboardHUD.me_onClickShowProfile += OnClickShowProfile;


            _dailyBonusNotice = new DailyBonusNotice(_popupManager, null);
            _contentNotice = new ContentNotice(_popupManager, null);
            _redeemCodeNotice = new RedeemCodeNotice(_popupManager, null);
            _goPlayUnfullfilledItemNotice = new GoPlayUnfullfilledItemNotice(_popupManager, null);

            //设置菜单
            _broostAndUpgradePanel.Initialize(this);
            _trickInventoryPanel.SetNewMainMenu(this);
            _outfitterHUD.Initialize(_popupManager);
            // Goes through ChangeState, so visibility is applied here only if _state is not
            // already LEADERBOARD.
            ChangeState(ENewMainMenuState.LEADERBOARD);
            ApplicationFactory.GetAdNetworkCenter().TryToStartCache();
        }

        /// <summary>
        /// Finds the audio manager by object name on each call and plays nothing if the object or
        /// its component is absent.
        /// </summary>
        private void PlayEscPressedAudio()
        {
            GameObject managerGameObject = GameObject.Find("UIAudioManager");
            if (managerGameObject != null)
            {
                UIAudioManager manager = managerGameObject.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                if (manager)
                {
                    manager.PlayButtonClick();
                }
            }
        }

        private void Update()
        {
            if (_dailyBonusNotice != null)
            {
                _dailyBonusNotice.Update();
            }
            if (_contentNotice != null)
            {
                _contentNotice.Update();
            }
            if (_redeemCodeNotice != null)
            {
                _redeemCodeNotice.Update();
            }
            if (_goPlayUnfullfilledItemNotice != null)
            {
                _goPlayUnfullfilledItemNotice.Update();
            }
            _mainMenuLeaderboardHUD.Update();

            // Escape is handled in this order. In TRICKSHOP_LEARN_CARD the learn panel always
            // handles it, even with a popup open. Otherwise an open popup is closed. With no
            // popup, the state decides. Example: TRICKSHOP_INVENTORY goes to TRICKSHOP, OUTFITSHOP
            // goes to LEADERBOARD, and LEADERBOARD loads the title scene without a click sound.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (m_state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
                {
                    PlayEscPressedAudio();
                    _trickLessonLearnPanel.OnEscapePressed();
                }
                else
                {
                    if (_popupManager.IsShowAnyPopup())
                    {
                        _popupManager.HideLastPopup();
                        PlayEscPressedAudio();
                    }
                    else
                    {
                        if (m_state == ENewMainMenuState.LEADERBOARD)
                        {
                            Application.LoadLevel(SceneCollection.TitleScene);
                        }else if ( m_state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK || m_state == ENewMainMenuState.TRICKSHOP_INVENTORY)
                        {
                            ChangeState(ENewMainMenuState.TRICKSHOP);
                            PlayEscPressedAudio();
                        }else 
                        {
                            ChangeState(ENewMainMenuState.LEADERBOARD);
                            PlayEscPressedAudio();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The popup gets a coins type plus a callback that opens the coin shop when the player
        /// asks for more coins.
        /// </summary>
        public void OnNotEnoughCoins()
        {
            Action onClickGetMoreCoins = OnOpenCoinShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                new object[]{NotEnoughCoinsPopUp.EPopupType.EPT_COINS, onClickGetMoreCoins});
        }

        public void OnNotEnoughDiamonds()
        {
            Action onClickGetMoreDiamonds = OnOpenDiamondShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                new object[]{NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, onClickGetMoreDiamonds});
        }

        /// <summary>
        /// A request for the current state is ignored, so visibility is not reapplied and the event
        /// does not fire twice.
        /// </summary>
        public void ChangeState(ENewMainMenuState state)
        {
            if (state != _state)
            {
                _state = state;
                OnStateChange(_state);
            }
        }

        public PopupManager GetPopupManager()
        {
            return _popupManager;
        }

        /// <summary>
        /// The key and two true flags are passed straight to MessagePopUp as its arguments.
        /// </summary>
        public void ShowPopupMessage(string stringKey)
        {
            _popupManager.ShowPopup(typeof(MessagePopUp), new object[]{stringKey, true, true});
        }

        /// <summary>
        /// The profile panel is filled before the state switch, so it already holds the tapped
        /// player's data when PROFILE activates its objects.
        /// </summary>
        private void OnClickShowProfile(OnlineScoreObj scoreObj)
        {
            GA_Design.NewEvent("Open:PlayerProfile");
            _newMainMenuProfile.SetProfileUsingScore(scoreObj);
            ChangeState(ENewMainMenuState.PROFILE);
        }

        /// <summary>
        /// Maps each state to its parent. OUTFITSHOP, UPGRADE, PROFILE and TRICKSHOP go to
        /// LEADERBOARD. TRICKSHOP_INVENTORY and TRICKSHOP_CHOOSE_DECK go to TRICKSHOP.
        /// TRICKSHOP_LEARN_CARD goes to TRICKSHOP_CHOOSE_DECK. Any other state, such as
        /// LEADERBOARD, is left unchanged.
        /// </summary>
        private void BackToPreviousState()
        {
            if (_state == ENewMainMenuState.OUTFITSHOP
                || _state == ENewMainMenuState.UPGRADE
                || _state == ENewMainMenuState.PROFILE
                || _state == ENewMainMenuState.TRICKSHOP)
            {
                ChangeState(ENewMainMenuState.LEADERBOARD);
            } else if (_state == ENewMainMenuState.TRICKSHOP_INVENTORY
                || _state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK)
            {
                ChangeState(ENewMainMenuState.TRICKSHOP);
            } else if (_state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
            {
                ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
            }
        }

        /// <summary>
        /// Returns null for any state without a configured list, NONE included.
        /// </summary>
        private GameObject[] GetGameObjectArray(ENewMainMenuState state)
        {
            if (state == ENewMainMenuState.LEADERBOARD)
            {
                return _shownWithLeaderboardMode;
            }
            else if (state == ENewMainMenuState.OUTFITSHOP)
            {
                return _showWithOutfitMode;
            }
            else if (state == ENewMainMenuState.UPGRADE)
            {
                return _shownWithUpgradeMode;
            }
            else if (state == ENewMainMenuState.PROFILE)
            {
                return _showWithProfileMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP)
            {
                return _showWithTrickShopMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP_INVENTORY)
            {
                return _showWithTrickInventoryMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK)
            {
                return _showWithTrickDeckMode;
            }else if (state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
            {
                return _showWithTrickLearnMode;
            }


            return null;
        }

        private void OnStateChange(ENewMainMenuState state)
        {
            // These two buttons are toggled directly rather than through the per-state lists.
            _playButton.gameObject.SetActive(state == ENewMainMenuState.UPGRADE);
            _readyButton.gameObject.SetActive(state == ENewMainMenuState.LEADERBOARD);

 
            // Enum.GetValues returns an array of the enum's own type, so this cast yields every
            // declared state.
            ENewMainMenuState[] allKeys = Enum.GetValues(typeof(ENewMainMenuState)) as ENewMainMenuState[];
            // Records what was just switched on, so the second pass does not switch off shared
            // objects. Example: a bar listed for both LEADERBOARD and UPGRADE stays visible when
            // moving to UPGRADE.
            List<GameObject> showedObjList = new List<GameObject>();
            GameObject[] shownObjArray = GetGameObjectArray(state);
            for (int i = 0; i < shownObjArray.Length; i++)
            {
                shownObjArray[i].SetActive(true);
                showedObjList.Add(shownObjArray[i]);
            }

            for (int i = 0; i < allKeys.Length; i++)
            {
                // NONE is skipped because GetGameObjectArray has no list for it.
                if (allKeys[i] != state
                    && allKeys[i] != ENewMainMenuState.NONE)
                {
                    
                    GameObject[] unShownObjArray = GetGameObjectArray(allKeys[i]);
                    for (int j = 0; j < unShownObjArray.Length; j++)
                    {
                        if (!showedObjList.Contains(unShownObjArray[j]))
                        {
                            unShownObjArray[j].SetActive(false);
                        }
                    }
                }
            }
            if (me_onNewMainMenuStateChange != null)
            {
                me_onNewMainMenuStateChange(state);
            }
        }
        
        /// <summary>
        /// Passed to the item shops as their outfit-received callback; it opens GetOutfitPopup and
        /// hands it the icon, localization key and duration.
        /// </summary>
        private void OnShowGetOutfitterPopup(Texture2D icon, string itemLocalizeKey, float duration)
        {
            GetOutfitPopup popup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
            popup.Setting(icon, itemLocalizeKey, duration);
        }

        private void OnShowConnectingServerPopup()
        {
            _popupManager.ShowPopup(typeof(MessagePopUp), new object[]{"PleaseWait", false});
        }

        /// <summary>
        /// Private twin of OnNotEnoughDiamonds, used as the not-enough-diamonds callback given to
        /// the item shops.
        /// </summary>
        private void OnShowNotEnoughDiamonds()
        {
            Action onClickGetMoreDiamonds = OnOpenDiamondShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                new object[]{NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, onClickGetMoreDiamonds});
        }

        /// <summary>
        /// Shop arguments, in order: shop type, popup manager, not-enough-diamonds callback and
        /// outfit-received callback.
        /// </summary>
        private void OnOpenHeartShop()
        {
            Action<Texture2D, string, float> gotOutfitCallback = OnShowGetOutfitterPopup;
            Action               gotDiamondNotEnough = OnShowNotEnoughDiamonds;
            _popupManager.ShowPopup(typeof(ItemShopPopup),
                new object[]{ItemShopPopup.EItemShopType.EIST_HEARTS, _popupManager, gotDiamondNotEnough, gotOutfitCallback});
        }

        /// <summary>
        /// The diamond shop gets null in place of the not-enough-diamonds callback.
        /// </summary>
        private void OnOpenDiamondShop()
        {
            Action<Texture2D, string, float> gotOutfitCallback = OnShowGetOutfitterPopup;
            _popupManager.ShowPopup(typeof(ItemShopPopup),
                new object[]{ItemShopPopup.EItemShopType.EIST_DIAMONDS, _popupManager, null, gotOutfitCallback});
        }

        private void OnOpenCoinShop()
        {
            Action                       gotDiamondNotEnough = OnShowNotEnoughDiamonds;
            Action<Texture2D, string, float> getOutfitCallback = OnShowGetOutfitterPopup;

            _popupManager.ShowPopup(typeof(ItemShopPopup),
                new object[]{ItemShopPopup.EItemShopType.EIST_COINS, _popupManager, gotDiamondNotEnough, getOutfitCallback});
        }

        private void OnClickOutfitterButton()
        {
            GA_Design.NewEvent("Open:Outfitter");
            ChangeState(ENewMainMenuState.OUTFITSHOP);
        }

        /// <summary>
        /// Leads to the same OUTFITSHOP state as the outfitter button and differs only in the
        /// analytics event name.
        /// </summary>
        private void OnClickBikeShopButton()
        {
            GA_Design.NewEvent("Open:BikeShop");
            ChangeState(ENewMainMenuState.OUTFITSHOP);
        }

        private void OnClickGameCenterButton()
        {
            GA_Design.NewEvent("Open:GoogleGameService");
            _popupManager.ShowPopup(typeof(GameCenterPopUp));
        }

        /// <summary>
        /// Enters TRICKSHOP_INVENTORY directly, so Back or Escape from here goes to TRICKSHOP
        /// rather than LEADERBOARD.
        /// </summary>
        private void OnClickTrickShopButton()
        {
            GA_Design.NewEvent("Open:TrickShop:Slot");
            ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
        }

        private void OnClickReadyButton()
        {
            ChangeState(ENewMainMenuState.UPGRADE);
        }

        private void OnFinishedFadeInLoadingToPlayGame()
        {
            // Unsubscribes first so the handler runs once per subscription before the scene load.
            _loadingSceneHUD.me_onFinishFadeIn -= OnFinishedFadeInLoadingToPlayGame;
            Application.LoadLevel(SceneCollection.GameScene);
        }

        /// <summary>
        /// Waits the given seconds. With no InputSetting, or with m_alwaysShowControlScreen set, it
        /// loads the control-choice scene at once with no fade. Otherwise the game scene loads when
        /// the loading HUD finishes fading in, so the subscription must come before Show.
        /// </summary>
        private IEnumerator StartGame(float delay)
        {
            yield return new WaitForSeconds(delay);
            InputSetting inputSetting = ApplicationFactory.GetInputSetting();
            if (inputSetting == null || inputSetting.m_alwaysShowControlScreen)
            {
                Application.LoadLevel(SceneCollection.ChoosingControlScene);
                
            }
            else
            {
                _loadingSceneHUD.me_onFinishFadeIn += OnFinishedFadeInLoadingToPlayGame;
                _loadingSceneHUD.Show();
            }
        }

        /// <summary>
        /// Callback for the not-enough-hearts popup; unlike OnOpenHeartShop, it passes no
        /// outfit-received callback.
        /// </summary>
        private void OnClickOpenHeartShop()
        {
            Action               gotDiamondNotEnough = OnShowNotEnoughDiamonds;
            _popupManager.ShowPopup(typeof(ItemShopPopup),
                new object[]{ItemShopPopup.EItemShopType.EIST_HEARTS, _popupManager, gotDiamondNotEnough});
        }


        private void OnClickPlayButton()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // A successful ConsumeHeart shows the animation popup and starts the game after 1
            // second. A failure shows the hearts popup instead, with the popup manager and a
            // heart-shop callback as its arguments.
            if (playerProfile.ConsumeHeart())
            {
                _popupManager.ShowPopup(typeof(AnimationPopup));
                StartCoroutine(StartGame(1));
            }
            else
            {
                Action getMoreHearts = OnClickOpenHeartShop;

                _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                    new object[]{NotEnoughCoinsPopUp.EPopupType.EPT_HEARTS, _popupManager, getMoreHearts});
            }
        }

        private void OnClickBackButton()
        {
            BackToPreviousState();
        }

        private void OnClickEveryplayButton()
        {
            // Support is checked again at click time before opening the Everyplay feed.
            if (Everyplay.IsSupported())
            {
                Everyplay.ShowWithPath("/feed/game");
            }
        }

        private void OnClickSettingButtons()
        {
            _popupManager.ShowPopup(typeof(SettingMainMenuPopup));
        }

        /// <summary>
        /// Drops event subscribers, lets the leaderboard HUD clean up and sets the online manager's
        /// login popup manager to null as the menu goes away.
        /// </summary>
        private void OnDestroy()
        {
            me_onNewMainMenuStateChange = null;
            _mainMenuLeaderboardHUD.OnDestroy();
            ApplicationFactory.GetGameOnlineManager().SetGameLogInPopupManager(null);
        }
    }
}
