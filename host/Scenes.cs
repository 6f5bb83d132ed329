/*
 * Builds each scene from the text table instead of loading it, so the game's behaviours wake with
 * their serialized fields already set. Setup gives the host engine the scene names and layer names
 * and makes Build its scene builder. Build turns each root spec into an inactive GameObject with
 * its components and keeps their field settings, fills every root only after all roots exist so
 * "/Root" references can resolve, then moves "under=" roots and activates the roots. Fill sets
 * fields by reflection, and Make creates a named child object for each empty object field and
 * fills it in turn. Dress and Apply add the extra components that ByType and "+T" words ask for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;

namespace Fenrivel.Host
{
	/// <summary>
	/// Builds the scenes the player would load: each scene's root objects with the game's
	/// behaviours, and every serialized reference to a GameObject or Component filled with a blank
	/// placeholder named after its field (placeholders that are game behaviours are filled too,
	/// down to MaxDepth).
	/// </summary>
	internal static class Scenes
	{
		/// <summary>
		/// Depth counts nesting below a root: roots are filled at 0, and each object from Make or
		/// nested serializable class adds 1. A Fill at depth 4 makes no more objects, so deeper
		/// object fields get only what a "/" reference gives them.
		/// </summary>
		private const int MaxDepth = 4;

		/// <summary>
		/// A root named "UI Camera" with Camera and UICamera, shared by most scenes; GameScene uses
		/// its own variant with "ortho".
		/// </summary>
		private const string Ui = "UI Camera: Camera UICamera";

		/// <summary>
		/// Scene → root objects, "Name[#Tag]: Types [off] [prefab] [@Layer] | field=value; placeholder.field=value"
		/// ("off": the root starts inactive; "prefab": it is a template, never active; "pos=x,y,z": its position). For a
		/// field holding objects the value is words: "off" (starts inactive), "none" (left empty), "in F" (placed under
		/// the placeholder of field F), "+T" (a subtype of the field's type is used instead, one
		/// array element each; any other component is added), "pos=x,y,z" (its local position), "scale=x,y,z" (its local scale),
		/// "/Root[/path]" (that object of the scene instead of a placeholder), "*Name" (the host's art
		/// of that name, see Art). "under=/Root/path" among a root's types places it under that
		/// object; a type named twice adds a second component, whose fields are "Type2.field=value".
		/// For a field holding assets it is their Resources paths (a folder: all its assets); for an AnimationCurve "T0 V0 T1 V1", a straight line; for enums, their names. For other fields
		/// it is the value. A placeholder for a field named "...Prefab..." is a prefab template.
		/// The first scene is the one the player starts with. Roots wake and start in their order, so
		/// GameScene's LevelConstructor and Player come before GameManager, which uses them; its
		/// tutorial is off unless the host's --tutorial builds the tutorial blocks.
		/// </summary>
		private static readonly (string Name, string[] Roots)[] Table =
		{
			("ChoosingLanguageScene", new[] { Ui, "MusicMenu: AudioSource MusicMenu", "ChoosingLanguageHUD: ChoosingLanguageHUD | _hudParent=off; _englishButton=in _hudParent; _malayButton=in _hudParent" }),
			("SplashScene", new[] { Ui, "SplashScreenHUD: SplashScreenHUD | m_firstTweenAlpha=off; m_secondTweenAlpha=off" }),
			("TitleScene", new[] { Ui, "MusicMenu: AudioSource MusicMenu", "LoginPanel: LoginPanel | _fbLoginButtons=in _goPlayLoginButtonPanel; _gpLoginButtons=in _goPlayLoginButtonPanel; _popUpManager.m_popups=+GTokenLoginPopup" }),
			("NewMainMenuScene", new[] { Ui, "MusicMenu: AudioSource MusicMenu", "UIAudioManager: AudioSource AdjustAudioAccrodToAudioSetting UIAudioManager | m_audioSource=/UIAudioManager; m_audioType=SOUND_EFFECT; _audioSource=/UIAudioManager", "ItemBuyHUD: ItemBuyHUD prefab @HUDPopup | _buyButton=+ButtonCallBack", "TrickCard: TrickCard prefab",
				"RankRow: NewMainMenuRankHUD prefab", "OutfitBuyHUD: OutfitBuyHUD prefab | _buyButton._imageButton=+UISprite",
				"PopupManager#PopupManager: PopupManager | m_popups=+NotEnoughCoinsPopUp +AnimationPopup +ItemShopPopup +MessagePopUp +GetOutfitPopup +SettingMainMenuPopup +GameCenterPopUp +BikeUpgradePopup +TrickLearnConfirmPopup +TrickGetPopUp +GetBroosterRewardPopup +RedeemItemPopUp +RedeemCodeSubmitPopup +GoPlayAddFriendPopUp +GameLoginMessagePopup +GameLoginWarningPopup +GameReviewPopup +SpecialOfferPopUp; m_popups._heartsTextStringKey=NextProteinBarTime; m_popups._coinsTextStringKey=NotEnoughCoins; m_popups._diamondsTextStringKey=NotEnoughDiamonds; m_popups._itemBuyHUDPrefab=/ItemBuyHUD; m_popups.m_newMainMenuHUD=/NewMainMenuHUD; m_popups._currentLevelSkillLabel=+TweenAlpha; m_popups._nextLevelSkillLabel=+TweenAlpha; m_popups._alwaysShowControlScreenCheckBox=+ButtonCallBack; m_popups.m_restoreTransaction=/RestoreTransactionButton",
				"ChangeLanguageButton: UIButton UIButtonMessage under=/PopupManager/SettingMainMenuPopup | target=/PopupManager/SettingMainMenuPopup; functionName=OnChangeLanguageClick", "RestoreTransactionButton: ButtonCallBack UIButtonMessage under=/PopupManager/SettingMainMenuPopup | target=/PopupManager/SettingMainMenuPopup; functionName=OnRestoreTransactionClick",
				"SpecialContent: NewMainMenuSpecialContent | _popupManager=/PopupManager; _firstShowDisableAdPlayCount=1; _disableAd=IAPItems/Diamonds/RemoveAds; _starterPack=none", "SpecialPromotionButton: ButtonCallBack SpecialPromotionButton | _popupManager=/PopupManager; _starterPack=none", "AdDisableButton: AdDisableButton | _popupManager=/PopupManager",
				"RightButtons: NewMainMenuRightButtonsPanel | _bikeShopButton=+ButtonCallBack; _outfitterButton=+ButtonCallBack",
				"ModelHUD: NewMainMenuModelHUD | _humanGO=+CharacterCustomization; _bikeGO=+BikeCustomization; _bikeCheckBox.mChecked=False; _bikeCheckBox.radioButtonRoot=/ModelHUD; _humanCheckBox.mChecked=False; _humanCheckBox.radioButtonRoot=/ModelHUD; _rightButtonPanel=/RightButtons; _newMainMenuHUD=/NewMainMenuHUD; _customizeSerialization._characterCustomization=/ModelHUD/_humanGO; _customizeSerialization._bikeCustomization=/ModelHUD/_bikeGO",
				"HeartBar: NewMainMenuHeartBar | _countLightList=+UISprite +UISprite +UISprite +UISprite +UISprite", "CoinBar: NewMainMenuCoinBar", "DiamondBar: NewMainMenuDiamondBar", "AddFriend: NewMainMenuAddFriendButton | _popupManager=/PopupManager", "ResetCountdown: NewMainMenuResetCountdownHUD",
				"TrickSlotPanel: TrickSlotPanel off | _trickCardPrefab=/TrickCard; _trickPreviewAnimation=/ModelHUD/_trickPreviewAnimation; _trickInventoryPanel=/TrickInventoryPanel; _trickLessonChooserPanel=/TrickLessonChooserPanel",
				"TrickInventoryPanel: TrickInventoryPanel off | _trickCardPrefab=/TrickCard; _trickSlotPanel=/TrickSlotPanel",
				"TrickLessonChooserPanel: TrickLessonChooserPanel off | _basicNutPriceTier=1; _advanceWrenchPriceTier=1; _trickLessonLearnPanel=/TrickLessonLearnPanel",
				"TrickLessonLearnPanel: TrickLessonLearnPanel off | _trickCardPrefab=/TrickCard; _confirmaionPopup=/PopupManager/TrickLearnConfirmPopup; _getTrickPopUp=/PopupManager/TrickGetPopUp",
				"Outfitter: OutfitterHUD off | _outfitBuyHUDPrefab=/OutfitBuyHUD; _outfitterModelHUD._bikeCustomization=/ModelHUD/_bikeGO; _outfitterModelHUD._characterCustomization=/ModelHUD/_humanGO; _outfitterModelHUD._customizeSerialization=/ModelHUD/_customizeSerialization; _outfitterModelHUD._newMainMenuModelHUD=/ModelHUD",
				"Upgrade: NewMainMenuBroostAndUpgradeManager off | _upgradeButtons=+ButtonCallBack +ButtonCallBack +ButtonCallBack; _upgradeInfos=Upgrades; _broosterButtons=+BroosterButton +BroosterButton +BroosterButton +BroosterButton +ButtonCallBack; _broosterInfos=Boosters",
				"Profile: NewMainMenuProfile off | _customizeSerialization=/ModelHUD/_customizeSerialization; _newMainMenuModelHUD=/ModelHUD",
				"NewMainMenuHUD: NewMainMenuHUD | _popupManager=/PopupManager; _outfitterHUD=/Outfitter; _broostAndUpgradePanel=/Upgrade; _trickInventoryPanel=/TrickInventoryPanel; _trickLessonLearnPanel=/TrickLessonLearnPanel; _newMainMenuProfile=/Profile; _outfitterBackButton=/Outfitter/_backButtonCallback; _profileBackButton=/Profile/_backButtonCallBack; _outfitterButton=/RightButtons/_outfitterButton; _bikeShopButton=/RightButtons/_bikeShopButton; _heartBar=/HeartBar; _coinBar=/CoinBar; _diamondBar=/DiamondBar; _modelHUD=/ModelHUD; _mainMenuLeaderboardHUD._prefabRank=/RankRow; _mainMenuLeaderboardHUD._dragPanel=+UIPanel; _mainMenuLeaderboardHUD._tabs._lastWeekButtonCallBack=pos=0,0,1; "
					+ "_shownWithLeaderboardMode=/RightButtons /NewMainMenuHUD/_uiGrid; _shownWithUpgradeMode=/Upgrade /NewMainMenuHUD/_upgradeBackButton; _showWithOutfitMode=/Outfitter; _showWithProfileMode=/Profile; "
					+ "_showWithTrickShopMode=/TrickSlotPanel /NewMainMenuHUD/_trickCustomizeBackButton; _showWithTrickInventoryMode=/TrickSlotPanel /TrickInventoryPanel /NewMainMenuHUD/_trickCustomizeBackButton; _showWithTrickDeckMode=/TrickLessonChooserPanel /NewMainMenuHUD/_trickCustomizeBackButton; _showWithTrickLearnMode=/TrickLessonLearnPanel" }),
			("ChoosingControlScene", new[] { Ui, "ChoosingControlHUD: ChoosingControlHUD | _doNotShowScreenCheckBox=+ButtonCallBack; _doNotShowScreenCheckBox.mChecked=False; m_popupManager.m_popups=+DialogPopUp" }),
			("GameScene", new[] { "UI Camera: Camera UICamera ortho", "UIAudioManager: AudioSource AdjustAudioAccrodToAudioSetting UIAudioManager | m_audioSource=/UIAudioManager; m_audioType=SOUND_EFFECT; _audioSource=/UIAudioManager", "LevelConstructor: ItemPlacementManager LevelConstructor | m_debugBlockGroupList=*blockGroups; m_tutorialBlockGroupList=*tutorialGroups; m_startupBlockList=*startupBlock; m_startupBlockGroupList=*startupGroup; m_obstacleTable=*obstacles; m_minPlayedTimeBeforeNextTrickBlock=20; m_maxPlayedTimeBeforeNextTrickBlock=20; m_coinPrefabs=+ItemCoin; m_blueCoinPrefab=*blueCoin; m_redCoinPrefab=*redCoin; m_scoreItemPrefab=+ItemScore; m_energyItemPrefab=+ItemEnergy; m_itemPrefabs=+ItemMagnet +ItemArmor +ItemFastForward",
				"Player#Player: Rigidbody BikeCustomization CharacterCustomization CustomizeSerialization Player PlayerInputManager | _characterCustomization=/Player; _bikeCustomization=/Player; _gameManager=/GameManager; _hudManager=/HUDManager; m_PlayerAnimator=+TrickLayerController; _jumpAndDuckButtons=/JumpAndDuckButtons; _thumbstickHUD=/ThumbstickHUD; m_FrontWheel=+MeshRenderer; m_frontWheelHitParticleFXPrefab=+ParticleSystem; m_rearWheelHitParticleFXPrefab=+ParticleSystem", "AutoPlayer: Rigidbody AutoPlayer | m_FrontWheel=+MeshRenderer",
				"GameManager#GameManager: SkillManager GameManager | m_levelConstructor=/LevelConstructor; m_player=/Player; m_autoPlayer=/AutoPlayer; m_dynamicCamera=/PlayerMainCamera; m_loadingSceneHUD=/LoadingSceneHUD; _difficultyFileName=test_difficulty_data; _environmentFileName=test_environment_data; _patternPackFileName=test_pattern_pack; m_tutorialDisabled=*tutorialOff; m_tricksForTutorial=TRICK6 TRICK7; m_elephentPrefab=+BoxCollider +Rigidbody; m_elephentPrefab.m_screamClips=*screamClips",
				"PlayerMainCamera#PlayerMainCamera: Camera DynamicCamera | m_target=/Player", "AutoPlayerPic#AutoPlayerPic: AutoPlayerPicture", "HUDManager: UIRoot HUDManager | m_pauseMenuPanel.m_resumeButton=in m_menu; m_pauseMenuPanel.m_restartButton=in m_menu; m_pauseMenuPanel.m_quitButton=in m_menu; m_racingRank.m_numberOneSymbol=+UISprite; m_gestureHUD=+GestureRegconizer; m_gestureHUD.m_prefabGesturePoint=+BoxCollider; m_gestureHUD.m_progressBar=*progressBar; m_trickButtonPanel=none; m_localPlayerScorePanel.m_scoreNumberLabel=+TweenColor +TweenScale", "GestureManager: GestureManager | m_gestureHUD=/HUDManager/m_gestureHUD; m_gestureRegconizer=/HUDManager/m_gestureHUD", "LoadingSceneHUD: LoadingSceneHUD | m_loadingPanel.mAlpha=0", "PopupManager#PopupManager: PopupManager", "UIAnchorBottomCenter#UIAnchorBottomCenter:",
				"UIAnchorCenter#UIAnchorCenter:", "UIAnchorRight#UIAnchorRight:", "ThumbstickHUD#ThumbstickHUD: ThumbstickHUD pos=-1.2,-0.5,0 | _innerCenterWidget=scale=0.3,0.3,1", "JumpAndDuckButtons#JumpAndDuckButtons: JumpAndDuckButtons" }),
			("NewScoreSummary", new[] { Ui, "UIAudioManager: AudioSource AdjustAudioAccrodToAudioSetting UIAudioManager | m_audioSource=/UIAudioManager; m_audioType=SOUND_EFFECT; _audioSource=/UIAudioManager", "ScreenTracker: ScreenTracker", "NewSummaryScoreHUD: NewSummaryScoreHUD | _scoreRunANimationCurve=0 0 1 1; _xpBonusSprites=+UISprite +UISprite; _coinBonusSprites=+UISprite; _broosterInfoList=Boosters; m_popupManager.m_popups=+LevelUpRewardPopUp +BragPopup; _animation._tweenSequence._tweens=+TweenScale +TweenAlpha" }),
			("NewRankScene", new[] { Ui, "NewRankHUD: NewRankHUD | _rankHUDPrefab._explosionDrop=off; _playerRankHUD=+Rigidbody; _playerRankHUD._destroyWhenOutsideScreen=False; _friendPos=+Transform +Transform +Transform +Transform +Transform; _newRankInfoHUD._nextButton=+ButtonCallBack; _newRankInfoHUD._bragButton=+ButtonCallBack" }),
			("CustomizationScene", new[] { Ui, "MusicMenu: AudioSource MusicMenu", "UIAudioManager: AudioSource AdjustAudioAccrodToAudioSetting UIAudioManager | m_audioSource=/UIAudioManager; m_audioType=SOUND_EFFECT; _audioSource=/UIAudioManager", "VirtualGoodHud: VirtualGoodHud prefab | m_outfitPanel=/OutfitPanel; m_equipBuyButton.m_virtualGoodHud=/VirtualGoodHud; m_equipBuyButton.m_uiImageButton=+UISprite", "ColorButton: UISprite ButtonCallBack prefab",
				"PopupManager#PopupManager: PopupManager | m_popups=+SimpleCustomizeConfirmPopup +AdvanceCustomizeConfirmPopup +VirtualEconomicConfirmBuyColorPopup +VirtualEconomicGoToIAPPopup",
				"ModelPanel: ModelPanel | _bikeCustomization=+BikeCustomization; _characterCustomization=+CharacterCustomization",
				"OutfitPanel: OutfitPanel | _prefabVirtualGoodHud=/VirtualGoodHud; _customizationTabManager.m_characterTabManager._defaultTab=+UIPartTabButton; _customizationTabManager.m_characterTabManager._defaultTab._modelPart=SHIRT; _customizationTabManager.m_bikeTabManager._defaultTab=+UIPartTabButton; _customizationTabManager.m_bikeTabManager._defaultTab._modelPart=BIKE_FRAME",
				"ColorTabs: BoxCollider ColorTabButton ColorTabManager | m_colorMask=RED; _enable=True; _active=True; m_virtualEconomicHUD=/VirtualEconomicHUD",
				"ColorPanel: ColorPanel | _colorTabManager=/ColorTabs; _outfitPanel=/OutfitPanel; _modelPanel=/ModelPanel; _popupManager=/PopupManager; _colorButtonPrefab=/ColorButton",
				"VirtualEconomicHUD: VirtualEconomicHUD | _popupManager=/PopupManager; _colorPanel=/ColorPanel; _modelPanel=/ModelPanel; _outfitPanel=/OutfitPanel; _customizeSerialization._characterCustomization=/ModelPanel/_characterCustomization; _customizeSerialization._bikeCustomization=/ModelPanel/_bikeCustomization" }),
			("MainMenuScene", new[] { Ui, "MusicMenu: AudioSource MusicMenu", "UIAudioManager: AudioSource AdjustAudioAccrodToAudioSetting UIAudioManager | m_audioSource=/UIAudioManager; m_audioType=SOUND_EFFECT; _audioSource=/UIAudioManager", "BundleVersionChecker#BundleVersionChecker: BundleVersionChecker", "LoadingSceneHUD: LoadingSceneHUD",
				"PopupManager#PopupManager: PopupManager | m_popups=+SummaryLastWeekWinnerHUD +NewVersionNoticeHUD +SettingMainMenuPopup; m_popups._leaderboardRowHUDs=+FacebookLeaderboardRowHUD +FacebookLeaderboardRowHUD +FacebookLeaderboardRowHUD; m_popups._alwaysShowControlScreenCheckBox=+ButtonCallBack; m_popups.m_restoreTransaction=/RestoreTransactionButton",
				"ChangeLanguageButton: UIButton UIButtonMessage under=/PopupManager/SettingMainMenuPopup | target=/PopupManager/SettingMainMenuPopup; functionName=OnChangeLanguageClick", "RestoreTransactionButton: ButtonCallBack UIButtonMessage under=/PopupManager/SettingMainMenuPopup | target=/PopupManager/SettingMainMenuPopup; functionName=OnRestoreTransactionClick",
				"MainMenuHUD: MainMenuHUD | m_popupManager=/PopupManager; m_loadingSceneHUD=/LoadingSceneHUD; _doSummaryLastWeek=True",
				"FriendRootHUD: FriendRootHUD | m_popUpManager=/PopupManager; m_friendLeaderboardHUD.m_topScoreRowHUDs=+FriendLeaderboardRowHUD +FriendLeaderboardRowHUD +FriendLeaderboardRowHUD +FriendLeaderboardRowHUD; m_friendRankRacing._racingTrack._backgroundSpriteTransform=*racingTrack; m_friendRankRacing._racingTrack._normalizePoints=*racingPoints; m_background=+UISprite; m_facebookLoginCallback=/FacebookLoginButton; m_facebookLoginImageButton=/FacebookLoginButton; m_facebookLogoutCallback=/FacebookLogoutButton; m_facebookLogoutImageButton=/FacebookLogoutButton",
				"FacebookLoginButton: ButtonCallBack UIImageButton UIButtonMessage UIButtonMessage under=/FriendRootHUD | target=/FriendRootHUD; functionName=OnFacebookLoginPress; UIButtonMessage2.target=/MainMenuHUD/m_profilePanel; UIButtonMessage2.functionName=OnFBLoginClick",
				"FacebookLogoutButton: ButtonCallBack UIImageButton UIButtonMessage UIButtonMessage under=/FriendRootHUD | target=/FriendRootHUD; functionName=OnFacebookLogoutPress; UIButtonMessage2.target=/MainMenuHUD/m_profilePanel; UIButtonMessage2.functionName=OnFBLogoutClick",
				"ShopButton: ShopButton", "SlotScreenButton: SlotScreenButton", "CustomizationButton: CharacterCustomizationScreenButton", "AddCoinsButton: AddCoinsButton", "ResetPlayerButton: ResetPlayerButton" }),
			("ShopScene", new[] { Ui }),
			("SlotScene", new[] { Ui }),
			("IAPScene", new[] { Ui }),
		};

		/// <summary>The host's placeholder art, by name.</summary>
		private static readonly Dictionary<string, Func<object[]>> Art = new Dictionary<string, Func<object[]>>
		{
			["blockGroups"] = () => PlaceholderBlockBuilder.BuildBlockGroups(),
			["tutorialGroups"] = () => PlaceholderBlockBuilder.m_tutorial ? PlaceholderBlockBuilder.BuildTutorialBlockGroups() : new object[0],
			["tutorialOff"] = () => new object[] { !PlaceholderBlockBuilder.m_tutorial },
			["startupBlock"] = () => new object[] { PlaceholderBlockBuilder.BuildStartupBlock() },
			["startupGroup"] = () => new object[] { PlaceholderBlockBuilder.BuildStartupBlockGroup() },
			["obstacles"] = () => PlaceholderBlockBuilder.BuildObstacleTable(),
			["blueCoin"] = () => new object[] { PlaceholderBlockBuilder.BuildCoin(Fenrivel.Items.ItemCoin.ENutCoinType.ENCT_2) },
			["redCoin"] = () => new object[] { PlaceholderBlockBuilder.BuildCoin(Fenrivel.Items.ItemCoin.ENutCoinType.ENCT_3) },
			["screamClips"] = () => new object[] { AudioClip.Create("ElephantScream0", 44100, 1, 44100, false), AudioClip.Create("ElephantScream1", 44100, 1, 44100, false) },
			["racingTrack"] = () => { Transform track = new GameObject("_backgroundSpriteTransform").transform; track.localScale = new Vector3(1000f, 300f, 1f); return new object[] { track }; },
			["racingPoints"] = () => new object[] { Vector3.zero, Vector3.one },
			["progressBar"] = () => { UISlider bar = new GameObject("m_progressBar").AddComponent<UISlider>(); new GameObject("Foreground", typeof(UISprite)).transform.parent = bar.transform; return new object[] { bar }; },
		};

		/// <summary>What every placeholder or root holding a behaviour of the named type also gets ("@L": layer L, "trigger": its colliders are triggers, "ortho": an orthographic camera of size 1 as NGUI's).</summary>
		private static readonly Dictionary<string, string> ByType = new Dictionary<string, string>
		{
			["Popup"] = "+UIPanel @HUDPopup",
			["ButtonCallBack"] = "+UIButton",
			["TrickButtonPanel"] = "+LineRenderer",
			["BasePlayer"] = "+RoadGround",
			["ItemBase"] = "+SphereCollider trigger",
		};

		/// <summary>The project's layer names from 8 on.</summary>
		private const string Layers = "HUDPopup PlayerGround PlayerObstacle NoPassObstacle TriggerEvent InvincibleHelper InactiveInvincibleHelper DummyPlayerCollsion Item PlayerCollider WheelMeshCollider AoE InvinciblePlayer";

		/// <summary>
		/// Loaded when the class initializes. Find searches it first, and Fill uses it to tell game
		/// types, whose unset fields get defaults, from library and engine types, which are touched
		/// only where the table names a field.
		/// </summary>
		private static readonly Assembly Game = Assembly.Load("Fenrivel");

		/// <summary>
		/// Caches Find results by simple name, null included, so a missing type is searched for
		/// once but still logged each time it is asked for.
		/// </summary>
		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		/// <summary>
		/// Roots of the scene being built, in table order. Ref searches only these, so a "/Root"
		/// path always names a root of the current scene.
		/// </summary>
		private static readonly List<GameObject> s_Built = new List<GameObject>();

		/// <summary>Name of the scene built last.</summary>
		internal static string Current;

		/// <summary>
		/// Must run before the engine asks for any scene. Scene indexes follow table order, so
		/// index 0 is ChoosingLanguageScene.
		/// </summary>
		internal static void Setup()
		{
			// Clearing first keeps a second Setup from doubling the names.
			Engine.SceneNames.Clear();
			Engine.SceneNames.AddRange(Table.Select(e => e.Name));
			string[] layers = Layers.Split(' ');
			// Layer numbers count up from 8 in the order of Layers: HUDPopup becomes 8 and
			// InvinciblePlayer, the thirteenth name, becomes 20.
			for (int i = 0; i < layers.Length; i++)
			{
				Engine.SetLayerName(8 + i, layers[i]);
			}
			// From here on, every scene load by name goes through Build.
			Engine.SceneBuilder = Build;
		}

		/// <summary>
		/// Creates the roots of one scene in three passes: create and add components, then fill
		/// fields, then reparent and activate.
		/// </summary>
		private static void Build(string scene)
		{
			// Set before the lookup, so an unknown name is still recorded as current.
			Current = scene;
			Console.WriteLine("[scene] " + scene);
			// FirstOrDefault on an array of value tuples gives (null, null) when no name matches,
			// so a null Roots marks an unknown scene and the previous scene's s_Built is left as
			// it was.
			string[] roots = Table.FirstOrDefault(e => e.Name == scene).Roots;
			if (roots == null)
			{
				Console.WriteLine("[host] no scene named " + scene + ": empty");
				return;
			}
			s_Built.Clear();
			// Field settings are collected per component and applied only after every root exists,
			// so a "/Root" value may name a root that comes later in the table.
			List<(Component, Dictionary<string, string>)> fills = new List<(Component, Dictionary<string, string>)>();
			List<GameObject> off = new List<GameObject>();
			List<(GameObject, string)> moves = new List<(GameObject, string)>();
			foreach (string spec in roots)
			{
				// Example: "ItemBuyHUD: ItemBuyHUD prefab @HUDPopup | _buyButton=+ButtonCallBack"
				// gives name "ItemBuyHUD", types ItemBuyHUD, prefab and @HUDPopup, and one setting
				// _buyButton = "+ButtonCallBack". A spec ending in ":" yields no types at all.
				string[] parts = spec.Split('|');
				string[] head = parts[0].Split(':');
				string[] nameTag = head[0].Trim().Split('#');
				GameObject go = new GameObject(nameTag[0]);
				// Kept inactive until the end of Build so its behaviours are activated only once
				// their fields are filled.
				go.SetActive(false);
				if (nameTag.Length > 1)
				{
					go.tag = nameTag[1];
				}
				// Each setting splits at its first "=" only, so values such as "pos=0,0,1" keep
				// their own "=". Keys must be unique within a spec, since ToDictionary throws on a
				// repeated key.
				Dictionary<string, string> set = parts.Length < 2 ? new Dictionary<string, string>() : parts[1].Split(';')
					.Select(s => s.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
				string[] types = head[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (types.Contains("prefab"))
				{
					Engine.MarkAsPrefab(go);
				}
				// Only words such as "@Layer", "ortho" and "pos=" act here. The root's layer is
				// set before any child exists, because Make copies its owner's layer.
				Apply(go, types, null);
				List<string> seen = new List<string>();
				// Keeps component type names only, dropping "@Layer", "under=..." and "pos=..."
				// words and the three flags. "ortho" has already made its Camera in Apply.
				foreach (string typeName in types.Where(t => char.IsLetter(t[0]) && !t.Contains('=') && !new[] { "off", "prefab", "ortho" }.Contains(t)))
				{
					Type type = Find(typeName);
					// n counts earlier mentions of the same name. The first mention reuses a
					// component already present, such as the Camera added by "ortho", and the
					// second always adds a new one. For FacebookLoginButton the second
					// UIButtonMessage gets only the "UIButtonMessage2." keys with that prefix
					// removed, so "UIButtonMessage2.target" becomes "target".
					int n = seen.Count(t => t == typeName);
					seen.Add(typeName);
					Component c = type == null ? null : n > 0 ? go.AddComponent(type) : go.GetComponent(type) ?? go.AddComponent(type);
					if (c != null)
					{
						Dress(go, type);
						string again = typeName + (n + 1) + ".";
						// The first component of each type gets the whole set. Any of a root's
						// components with a field of a given name receives that value, as
						// "_characterCustomization=/Player" does on the Player root.
						fills.Add((c, n == 0 ? set : set.Where(e => e.Key.StartsWith(again)).ToDictionary(e => e.Key.Substring(again.Length), e => e.Value)));
					}
				}
				string under = types.FirstOrDefault(t => t.StartsWith("under="));
				if (under != null)
				{
					moves.Add((go, under.Substring(6)));
				}
				s_Built.Add(go);
				if (types.Contains("off"))
				{
					off.Add(go);
				}
			}
			// Roots are filled in table order. The objects made here become children of the roots,
			// so paths like "/PopupManager/SettingMainMenuPopup" exist only after this pass.
			foreach ((Component c, Dictionary<string, string> set) in fills)
			{
				Fill(c, c.gameObject, "", 0, set);
			}
			// Runs after filling because "under=" targets are often children made while filling,
			// such as the SettingMainMenuPopup element of m_popups. The moved root takes its new
			// parent's layer and stays in s_Built, so "/RestoreTransactionButton" still finds it.
			foreach ((GameObject go, string path) in moves)
			{
				GameObject parent = (GameObject)Ref(path, typeof(GameObject));
				go.transform.SetParent(parent.transform, false);
				go.layer = parent.layer;
			}
			// Activation follows table order. This is why LevelConstructor and Player wake before
			// GameManager in GameScene.
			foreach (GameObject go in s_Built.Except(off))
			{
				go.SetActive(true);
			}
		}

		/// <summary>A type of the game, NGUI or the engine by its name; null (logged) when it is not in the build.</summary>
		private static Type Find(string name)
		{
			// The first Component type with that simple name wins, searched in the order game,
			// NGUI, engine, host, so a game type hides a library type of the same name.
			if (!s_Types.TryGetValue(name, out Type type))
			{
				type = new[] { Game, typeof(UIPanel).Assembly, typeof(UnityEngine.Camera).Assembly, typeof(Scenes).Assembly }.SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
				s_Types[name] = type;
			}
			if (type == null)
			{
				Console.WriteLine("[host] " + name + " is not in the build: skipped");
			}
			return type;
		}

		/// <summary>
		/// Walks the whole base-type chain, so a type derived from one named in ByType also gets
		/// that entry's words; for example, anything deriving from ButtonCallBack gets a UIButton.
		/// Apply calls back here only for components it actually adds, so the recursion ends.
		/// </summary>
		private static void Dress(GameObject go, Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (ByType.TryGetValue(t.Name, out string words))
				{
					Apply(go, words.Split(' '), null);
				}
			}
		}

		/// <summary>Adds the "+T" components that are not <paramref name="main"/>'s kind, and sets the "@Layer", "pos=" and "scale=".</summary>
		private static void Apply(GameObject go, string[] words, Type main)
		{
			// main is the field's type. "+T" words assignable to it are the objects Make itself
			// creates, so they are skipped here and only the other kinds are added. Unknown words
			// such as "in", "off" or a field name are ignored.
			foreach (string w in words)
			{
				Type t = w.StartsWith('+') ? Find(w.Substring(1)) : null;
				// The GetComponent check keeps Dress and repeated words from adding a second
				// component of the same type.
				if (t != null && (main == null || !main.IsAssignableFrom(t)) && go.GetComponent(t) == null)
				{
					go.AddComponent(t);
					Dress(go, t);
				}
				else if (w.StartsWith('@'))
				{
					go.layer = LayerMask.NameToLayer(w.Substring(1));
				}
				else if (w == "ortho")
				{
					UnityEngine.Camera camera = go.GetComponent<UnityEngine.Camera>() ?? go.AddComponent<UnityEngine.Camera>();
					camera.orthographic = true;
					camera.orthographicSize = 1f;
				}
				else if (w == "trigger")
				{
					// Only colliders already on the object become triggers, so "+SphereCollider
					// trigger" must list the collider first, as ItemBase's entry does.
					Array.ForEach(go.GetComponents<Collider>(), c => c.isTrigger = true);
				}
				else if (w.StartsWith("pos=") || w.StartsWith("scale="))
				{
					// Expects exactly three comma-separated invariant-culture numbers:
					// "pos=-1.2,-0.5,0" sets localPosition to (-1.2, -0.5, 0). The first letter
					// tells pos from scale.
					float[] p = w.Substring(w.IndexOf('=') + 1).Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
					if (w[0] == 'p')
					{
						go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
					}
					else
					{
						go.transform.localScale = new Vector3(p[0], p[1], p[2]);
					}
				}
			}
		}

		/// <summary>Sets the serialized fields of a behaviour or serializable object as the scene would.</summary>
		private static void Fill(object target, GameObject owner, string prefix, int depth, Dictionary<string, string> set)
		{
			// Only game types get defaults for fields the table leaves unset; NGUI and engine
			// components keep their own values.
			bool game = target.GetType().Assembly == Game;
			Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
			List<(GameObject, string)> moves = new List<(GameObject, string)>();
			// Walks declared fields from the concrete type up, stopping at MonoBehaviour so engine
			// base fields are never touched.
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Follows the serializer's rule: public or [SerializeField], not
					// [NonSerialized]. readonly fields are skipped.
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
					{
						continue;
					}
					// Keys are dotted paths. Objects made for "m_popups" are filled with prefix
					// "m_popups.", and every element shares that prefix, so
					// "m_popups._coinsTextStringKey=NotEnoughCoins" reaches each popup that has
					// that field.
					string key = prefix + f.Name;
					set.TryGetValue(key, out string value);
					Type ft = f.FieldType;
					bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
					Type et = ft.IsArray ? ft.GetElementType() : list ? ft.GetGenericArguments()[0] : null;
					Type rt = et ?? ft;
					object current = f.GetValue(target);
					// Art gives a list. A single field takes its first item, as "*tutorialOff"
					// gives one bool, and a collection takes them all. A name missing from Art
					// throws.
					if (value != null && value.StartsWith('*'))
					{
						object[] art = Art[value.Substring(1)]();
						current = et == null ? art[0] : ToCollection(ft, et, art.ToList());
					}
					else if (rt == typeof(GameObject) || typeof(Component).IsAssignableFrom(rt))
					{
						// Object fields are left alone when the target is not a game type and no
						// value is given, when the value is "none", or when they already hold an
						// object or a non-empty collection.
						if ((!game && value == null) || value == "none" || (current != null && (et == null || ((ICollection)current).Count > 0)))
						{
							continue;
						}
						string[] words = (value ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
						// A "+T" kind is used only if it can be stored in the field; otherwise, or
						// with no "+" words, the field's own type is made.
						List<Type> kinds = words.Where(w => w.StartsWith('+')).Select(w => Find(w.Substring(1))).Where(k => k != null && rt.IsAssignableFrom(k)).ToList();
						if (kinds.Count == 0)
						{
							kinds.Add(rt);
						}
						// "/" references that do not resolve are dropped, so an unresolved
						// reference makes the field fall back to new objects.
						List<object> items = words.Where(w => w.StartsWith('/')).Select(w => Ref(w, rt)).Where(o => o != null).ToList();
						// Counts objects to make: none when a reference resolved or the depth
						// limit is reached, one for a single field, else one per kind. "+UISprite"
						// five times gives five elements, and a collection with no "+" words gives
						// one.
						for (int i = 0, n = items.Count > 0 || depth >= MaxDepth ? 0 : et == null ? 1 : kinds.Count; i < n; i++)
						{
							// A subtype's element is named after that type, which is why
							// "/PopupManager/SettingMainMenuPopup" finds that popup. Other
							// elements are named "field[i]", and single fields take the field
							// name.
							string name = kinds[i] != rt ? kinds[i].Name : et == null ? f.Name : f.Name + "[" + i + "]";
							GameObject go = Make(kinds[i], rt, name, owner, words, key, depth + 1, set, out object item);
							// In a collection the last element made wins, so "in F" under a
							// collection field places objects under that last element.
							made[f.Name] = go;
							// "in F" moves the new object under the object made for field F of
							// this same target, as "_englishButton=in _hudParent" does. The move
							// waits until every field is done, so field order does not matter.
							int at = Array.IndexOf(words, "in");
							if (at >= 0 && at + 1 < words.Length)
							{
								moves.Add((go, words[at + 1]));
							}
							if (item != null)
							{
								items.Add(item);
							}
						}
						// A single field takes the first item, which is a resolved reference
						// whenever there is one, since nothing is made then.
						current = et == null ? items.FirstOrDefault() : ToCollection(ft, et, items);
					}
					else if (value != null && ft == typeof(AnimationCurve))
					{
						// "0 0 1 1" gives keys (0,0) and (1,1) with slope 1 as both tangents, a
						// straight line.
						float[] k = value.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
						float slope = (k[3] - k[1]) / (k[2] - k[0]);
						current = new AnimationCurve(new Keyframe(k[0], k[1], slope, slope), new Keyframe(k[2], k[3], slope, slope));
					}
					else if (value != null && typeof(UnityEngine.Object).IsAssignableFrom(rt))
					{
						// Each space-separated path loads all assets of the element type found
						// there: a folder gives many and an asset path gives one. A single field
						// takes the first.
						List<object> assets = value.Split(' ').SelectMany(p => Resources.LoadAll(p, rt)).ToList<object>();
						current = et == null ? assets.FirstOrDefault() : ToCollection(ft, et, assets);
					}
					else if (value != null && et != null && et.IsEnum)
					{
						// "TRICK6 TRICK7" gives a two-element collection. Enum.Parse throws on an
						// unknown name.
						current = ToCollection(ft, et, value.Split(' ').Select(v => Enum.Parse(et, v)).ToList());
					}
					else if (value != null)
					{
						// Enums parse by name ("SOUND_EFFECT"). Other values convert in the
						// invariant culture, so "1" becomes an int and "False" a bool.
						current = ft.IsEnum ? Enum.Parse(ft, value) : Convert.ChangeType(value, ft, CultureInfo.InvariantCulture);
					}
					else if (!game || current != null)
					{
						continue;
					}
					else if (ft == typeof(string))
					{
						current = "";
					}
					else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						current = Activator.CreateInstance(ft);
					}
					else if (et != null)
					{
						// Null arrays and lists get empty collections; object-element collections
						// were handled above.
						current = ToCollection(ft, et, new List<object>());
					}
					else if (ft.IsClass && ft.Assembly == Game && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						current = Activator.CreateInstance(ft);
						Fill(current, owner, key + ".", depth + 1, set);
					}
					f.SetValue(target, current);
				}
			}
			foreach ((GameObject go, string under) in moves)
			{
				if (made.TryGetValue(under, out GameObject parent))
				{
					go.transform.SetParent(parent.transform, false);
				}
			}
		}

		/// <summary>Makes a blank object named after the field holding a component of the given type (or being the GameObject); the field's "+T" words of other kinds are added.</summary>
		private static GameObject Make(Type type, Type field, string name, GameObject owner, string[] words, string key, int depth, Dictionary<string, string> set, out object item)
		{
			// Fields whose last key segment contains "Prefab" in any case, such as
			// "m_popups._itemBuyHUDPrefab" or "m_coinPrefabs", get an unparented template. Every
			// other object becomes a child of the owner, keeping its local transform.
			GameObject go = new GameObject(name);
			bool prefab = key.Substring(key.LastIndexOf('.') + 1).Contains("Prefab", StringComparison.OrdinalIgnoreCase);
			if (prefab)
			{
				go.SetActive(false);
			}
			else
			{
				go.transform.SetParent(owner.transform, false);
			}
			// The owner's layer is copied before Dress, so a ByType "@Layer" still overrides it.
			go.layer = owner.layer;
			if (words.Contains("off"))
			{
				go.SetActive(false);
			}
			// No component is added for a GameObject field or an abstract kind. For "+Transform"
			// the new object's own Transform is returned. An abstract kind gives a null item, so
			// the object is made but not stored.
			Component c = type == typeof(GameObject) || type.IsAbstract ? null : go.GetComponent(type) ?? go.AddComponent(type);
			item = type == typeof(GameObject) ? go : c;
			if (c != null)
			{
				Dress(go, type);
			}
			// The field's words act on every element made for it, so
			// "_innerCenterWidget=scale=0.3,0.3,1" scales the new object.
			Apply(go, words, field);
			if (c != null)
			{
				// Filled with the field path plus "." as prefix, so dotted settings such as
				// "_buyButton._imageButton=+UISprite" reach this object's fields.
				Fill(c, go, key + ".", depth, set);
			}
			// Templates stay inactive while they are built and filled, then are marked and
			// activated.
			if (prefab)
			{
				Engine.MarkAsPrefab(go);
				go.SetActive(true);
			}
			return go;
		}

		/// <summary>The root object at "/Name[/child path]" of this scene, or its component of the given type.</summary>
		private static object Ref(string path, Type type)
		{
			// "/PopupManager/SettingMainMenuPopup" splits into the root name and the rest, which
			// Transform.Find follows as a child path. The first root with that name is used. A
			// missing root, child or component gives null.
			string[] names = path.Trim('/').Split('/', 2);
			GameObject root = s_Built.FirstOrDefault(g => g.name == names[0]);
			Transform t = root == null ? null : names.Length > 1 ? root.transform.Find(names[1]) : root.transform;
			return t == null ? null : type == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(type);
		}

		private static object ToCollection(Type ft, Type et, List<object> items)
		{
			// Arrays are sized to the items and set by index. Lists are created through their
			// parameterless constructor and appended to.
			IList list = ft.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(ft);
			for (int i = 0; i < items.Count; i++)
			{
				if (ft.IsArray)
				{
					list[i] = items[i];
				}
				else
				{
					list.Add(items[i]);
				}
			}
			return list;
		}
	}
}
