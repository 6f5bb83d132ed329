/*
 * Drives the outfit and bike shop list. A fixed pool of OutfitBuyHUD entries, sized for the
 * largest model category, is created once in Awake and refilled from the virtual economy each time
 * the object is enabled. Each entry reports buy, preview (frame), wear and upgrade clicks back
 * through callbacks given at creation. These handlers buy through VirtualEconomicManager, change
 * or save the model through OutfitterModelHUD, and open popups through the PopupManager passed to
 * Initialize. Active entries always form a prefix of the pool, which lets the highlight and wear
 * loops stop at the first inactive one. Initialize must have run before any click that opens a
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Factory;
using Fenrivel.BikePlayer;
using Fenrivel.Customization;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameService;
namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
    public class OutfitterHUD : MonoBehaviour
    {
        [SerializeField]
        OutfitBuyHUD _outfitBuyHUDPrefab;
        [SerializeField]
        UIGrid _uiGrid;
        [SerializeField]
        OutfitterModelHUD _outfitterModelHUD;
        [SerializeField]
        UIDraggablePanel _dragablePanel;
        [SerializeField]
        ButtonCallBack _backButtonCallback;
        
        [SerializeField]
        UILabel _headerLabel;

        /// <summary>
        /// Its length is the largest set count among all categories; slots beyond the current
        /// category's set count are deactivated.
        /// </summary>
        OutfitBuyHUD[] _outfitBuyHUDPool;
        VirtualEconomicManager _vem;
        bool _isInitialized;
        /// <summary>
        /// Set in Start, which Unity calls after the first OnEnable, so the drag panel is reset
        /// only on later enables and not on the first.
        /// </summary>
        bool _start;
        private PopupManager _popupManager = null;

        /// <summary>
        /// The pool is built here so that it exists before OnEnable fills it. The back button
        /// handler is added only once, because Awake runs once per object.
        /// </summary>
        void Awake()
        {
            _vem = ApplicationFactory.GetVirtualEconomicManager();
            CreateOutfitBuyHUDPool();

            _backButtonCallback.m_OnClick += OnBackButtonPress;
        }

        void OnEnable()
        {
            // Rebuilds the list for whichever category OutfitterModelHUD reports, each time the
            // shop is shown.
            SetBuyHUD(_outfitterModelHUD.m_currentModelCategory);
            if (_start)
			{
				_dragablePanel.ResetPosition();
            }
        }

        public void Start()
        {
            _start = true;
        }

        /// <summary>
        /// Only the first call takes effect; later calls with another manager are ignored.
        /// </summary>
        public void Initialize(PopupManager popupManager)
        {
            if (false == _isInitialized )
            {
                _isInitialized = true;
                _popupManager = popupManager;
            }
        }

        /// <summary>
        /// Fills the pool for one category. It sets the header text, sorts that category's sets
        /// with VirtualGoodSetInfoOrderClass and binds them to slots in that order in bike or
        /// outfitter mode. Then it hides leftover slots and refreshes the highlight and wear flags.
        /// For example, with 5 bike sets and a pool of 8, slots 0 to 4 show sets and slots 5 to 7
        /// are hidden. Sets beyond the pool length are not shown.
        /// </summary>
        void SetBuyHUD(EModelCategory modelCategory)
        {
            if ( modelCategory == EModelCategory.BIKE)
            {
                _headerLabel.text = GameLocalization.GameLocalizationManager.GetTranslateText("BikeShop"); 
            }
			else if ( modelCategory == EModelCategory.HUMANOID)
            {
                _headerLabel.text = GameLocalization.GameLocalizationManager.GetTranslateText("Outfitter"); 
            }
            Dictionary<string, VirtualGoodSetInfo> setEquipDict = _vem.m_modelSetGoodByCategory[modelCategory];
            List<VirtualGoodSetInfo> setEquipByOrder = new List<VirtualGoodSetInfo>();
            foreach (VirtualGoodSetInfo setInfo in setEquipDict.Values)
            {
                setEquipByOrder.Add(setInfo);
            }
            // Dictionary enumeration order is not guaranteed, so the values are copied into a list
            // and sorted before being laid out.
            setEquipByOrder.Sort(new VirtualGoodSetInfoOrderClass());


            int i = 0;
            foreach (VirtualGoodSetInfo setInfo in setEquipByOrder)
            {
                if (i >= _outfitBuyHUDPool.Length)
                    break;

                _outfitBuyHUDPool[i].gameObject.SetActive(true);
                _outfitBuyHUDPool[i].SetVirtualGoodSetInfo(setInfo);
                if (modelCategory == EModelCategory.BIKE)
                {
                    _outfitBuyHUDPool[i].ChangeToBikeMode();
                }
                else if (modelCategory == EModelCategory.HUMANOID)
                {
                    _outfitBuyHUDPool[i].ChangeToOutfitterMode();
                }
                i++;
            }
            // Continues from the first unused index, so every remaining slot is hidden and the
            // active slots stay contiguous from index 0.
            for (; i < _outfitBuyHUDPool.Length; i++)
			{
                _outfitBuyHUDPool[i].gameObject.SetActive(false);
            }
            string currentModelSetID = _outfitterModelHUD.GetCurrentModelSetID();
            VirtualGoodSetInfo virtualGoodSetInfo;
            // The current set is highlighted only if the economy manager knows its ID and its
            // whole set can be used. Otherwise null is passed, which matches no slot that holds a
            // set.
            if (currentModelSetID == null || _vem.m_modelSetGood.TryGetValue(currentModelSetID, out virtualGoodSetInfo) == false || 
                virtualGoodSetInfo.m_canUseWholeSet == false)
            {
                virtualGoodSetInfo = null;
            }
            UpdateSelectHighlight(virtualGoodSetInfo);
            UpdateHUDWear();
        }

        /// <summary>
        /// Counts the sets of each category present in m_modelSetGoodByCategory and keeps the
        /// largest count, so one pool covers any category; for counts of 5 and 8 the pool gets 8
        /// entries. Each entry is instantiated from the prefab, parented under the grid and wired
        /// to this class's click handlers.
        /// </summary>
        void CreateOutfitBuyHUDPool()
        {
			int maxSetCount = System.Int32.MinValue;

			EModelCategory[] modelCategories = System.Enum.GetValues(typeof(EModelCategory)) as EModelCategory[];
			Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> setEquipDict = _vem.m_modelSetGoodByCategory;

			for (int i = 0; i < modelCategories.Length; i++)
			{
				Dictionary<string, VirtualGoodSetInfo> setInfoDict;
				if (setEquipDict.TryGetValue(modelCategories[i], out setInfoDict))
                {
					int setCount = setInfoDict.Count;
					if (setCount > maxSetCount)
						maxSetCount = setCount;
                }
            }

            _outfitBuyHUDPool = new OutfitBuyHUD[maxSetCount];

            Transform gridTransform = _uiGrid.transform;
            for (int i = 0; i < _outfitBuyHUDPool.Length; i++)
            {
                _outfitBuyHUDPool[i] = Object.Instantiate(_outfitBuyHUDPrefab) as OutfitBuyHUD;
                Transform trans = _outfitBuyHUDPool[i].transform;
                trans.parent = gridTransform;
                // Position, rotation and scale are reset after parenting, so each entry starts at
                // the grid's origin with unit scale.
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
                _outfitBuyHUDPool[i].Initialize(_vem, _outfitterModelHUD, OnBuyClick, OnFrameClick, OnOpenUpgradePopupButtonClick, OnWearClick);
            }
        }

        /// <summary>
        /// Compares each active slot's set with vgsi using == and sets its highlight flag to the
        /// result, so at most the matching slots stay highlighted. The loop ends at the first
        /// inactive slot.
        /// </summary>
        void UpdateSelectHighlight(VirtualGoodSetInfo vgsi)
        {
            for (int i = 0; i < _outfitBuyHUDPool.Length && _outfitBuyHUDPool[i].gameObject.activeSelf; i++)
            {
                _outfitBuyHUDPool[i].m_showSelectHighlight = _outfitBuyHUDPool[i].m_virtualGoodSetInfo == vgsi;
            }
        }

        /// <summary>
        /// Flags as worn each active slot whose set ID equals the current model's set ID. When that
        /// ID is null, no slot with a non-null set ID is flagged.
        /// </summary>
        private void UpdateHUDWear()
        {
            string currentModelSetID = _outfitterModelHUD.GetCurrentModelSetID();
            for (int i = 0; i < _outfitBuyHUDPool.Length && _outfitBuyHUDPool[i].gameObject.activeSelf; i++)
            {
                _outfitBuyHUDPool[i].m_wear = _outfitBuyHUDPool[i].m_virtualGoodSetInfo.m_setID == currentModelSetID;
            }
        }

        /// <summary>
        /// Given to the item shop popups as their callback for showing a GetOutfitPopup with an
        /// icon, text and duration.
        /// </summary>
        void OnShowGetOutfitterPopup(Texture2D icon, string itemDesc, float duration)
        {

            GetOutfitPopup popup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
            popup.Setting(icon, itemDesc, duration);
        }

        /// <summary>
        /// Builds the bike upgrade comparison for a set. It finds the BIKE_FRAME part among the
        /// set's BIKE elements, reads the player's level for that frame, and compares the upgrade
        /// info at that level with the next level. If several frame parts exist, the last one
        /// enumerated wins. With none, level 0 and an empty frame key are used.
        /// </summary>
        void OnOpenUpgradePopupButtonClick(VirtualGoodSetInfo vgsi)
        {
            int currentLevel = 0;
            string currentFrameKey = string.Empty;
            var dict = vgsi.m_customizationSetInfo.m_customElementDict[EModelType.BIKE];
            foreach ( KeyValuePair<string, PartCustomElement> customElement in dict)
            {
                PartCustomElement partCustomElement = customElement.Value;
                if (partCustomElement.m_part == EPart.BIKE_FRAME)
				{
					currentFrameKey = partCustomElement.m_partId;
                    PlayerProfile pp = ApplicationFactory.GetLocalPlayerProfile();

                    currentLevel = pp.GetBikeLevel(currentFrameKey);
                }
            }

            // The last level has no next entry: with 4 upgrade entries, levels 0 to 3 exist, and
            // level 3 returns without a popup.
            if (currentLevel >= (vgsi.m_customizationSetInfo.m_objectUpgradeInfoList.Length - 1))
			{
                return;
            }

            int statusBefore = 0;
            List<string> upgradeDescBefore = new List<string>();
            {
                //current
                ObjectUpgradeInfo oui = vgsi.m_customizationSetInfo.m_objectUpgradeInfoList[currentLevel];
                for (int i = 0; i < oui.m_objectUpgradeElements.Length; i++)
                {
                    ObjectUpgradeElement oue = oui.m_objectUpgradeElements[i];
                    // The energy (status) value is kept as a number, and every other parameter becomes a
                    // display string.
                    if (oue.m_key == EUpgradeType.EUK_ENERGY)
                    {
                        statusBefore = (int)oue.m_value;
                    }
                    else
                    {
                        upgradeDescBefore.Add(ObjectUpgradeInfo.GetUpgradeString(oue.m_key, oue.m_value));
                    }   
                }
            }

            int statusAfter = 0;
            List<string> upgradeDescAfter = new List<string>();
            {
                //next
                ObjectUpgradeInfo oui = vgsi.m_customizationSetInfo.m_objectUpgradeInfoList[currentLevel + 1];
                for (int i = 0; i < oui.m_objectUpgradeElements.Length; i++)
                {
                    ObjectUpgradeElement oue = oui.m_objectUpgradeElements[i];
                    if (oue.m_key == EUpgradeType.EUK_ENERGY)
                    {
                        statusAfter = (int)oue.m_value;
                    }
                    else
                    {
                        upgradeDescAfter.Add(ObjectUpgradeInfo.GetUpgradeString(oue.m_key, oue.m_value));
                    }
                }
            }


            // The coin cost is looked up for the target level, currentLevel + 1, from the same
            // upgrade list.
            uint requiredCoins = PlayerProgressionInfo.GetCoinsRequiredForBikeUpgrade(currentLevel + 1, vgsi.m_customizationSetInfo.m_objectUpgradeInfoList);
            // BikeUpgradePopup receives its arguments in this order: energy and descriptions
            // before, energy and descriptions after, then cost, frame key and set name.
            Popup popup = _popupManager.ShowPopup(typeof(BikeUpgradePopup),
                statusBefore, upgradeDescBefore, //before
                statusAfter, upgradeDescAfter,  //after
                requiredCoins, currentFrameKey, vgsi.m_setName
                );
            BikeUpgradePopup bigPopup = popup as BikeUpgradePopup;
            // The popup's upgrade button leads to OnBikeUpgradeClick with the frame key.
            bigPopup.SetUpgradeButtonCallback(OnBikeUpgradeClick);
        }

        /// <summary>
        /// Shown from the item shop; its button opens the diamond shop.
        /// </summary>
        void OnShowNotEnoughDiamondsPopup()
        {
            System.Action callback1 = OnOpenDiamondsShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, callback1); //Diamond
        }

        /// <summary>
        /// Both shop openers pass the popup manager and the same two callbacks, and differ only in
        /// the shop type.
        /// </summary>
        void OnOpenCoinsShop()
        {
            System.Action callback1 = OnShowNotEnoughDiamondsPopup;
            System.Action<Texture2D, string, float> callback2 = OnShowGetOutfitterPopup;
            _popupManager.ShowPopup(typeof(HUD.NewMainMenuHUD.ItemShop.ItemShopPopup),
                HUD.NewMainMenuHUD.ItemShop.ItemShopPopup.EItemShopType.EIST_COINS, _popupManager, callback1, callback2);
        }

        void OnOpenDiamondsShop()
        {
            System.Action callback1 = OnShowNotEnoughDiamondsPopup;
            System.Action<Texture2D, string, float> callback2 = OnShowGetOutfitterPopup;
            _popupManager.ShowPopup(typeof(HUD.NewMainMenuHUD.ItemShop.ItemShopPopup),
                HUD.NewMainMenuHUD.ItemShop.ItemShopPopup.EItemShopType.EIST_DIAMONDS, _popupManager, callback1, callback2);
        }

        /// <summary>
        /// Tries to buy the whole set. On success, a GetOutfitPopup shows the set's icon for the
        /// current model type and its translated name with a duration value of 2.0, and
        /// achievements are checked again. NOT_ENOUGH_NUT_COIN offers the coin shop and
        /// NOT_ENOUGH_WRENCH_COIN offers the diamond shop. Any other result shows nothing, but the
        /// highlight still moves to the clicked set.
        /// </summary>
        void OnBuyClick(VirtualGoodSetInfo vgsi)
        {
            EBuyVirtualGoodErrorCode errorCode = _vem.BuyVirtualGood(vgsi.m_setID, false);

            if (errorCode == EBuyVirtualGoodErrorCode.SUCCESS)
            {
                Texture2D outfitIcon;
                vgsi.GetVirtualGoodSetIcon(_outfitterModelHUD.m_currentModelType, out outfitIcon);
                string itemDesc = vgsi.m_setName;
                GetOutfitPopup popup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
                popup.Setting(outfitIcon,GameLocalization.GameLocalizationManager.GetTranslateText(itemDesc), 2.0f);

                AchievementTracker at = ApplicationFactory.GetAchievementTracker();
                if ( at != null)
                {
                    at.TestWithLocalProfile();
                }
            }
            else if (errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN)
            {
                System.Action callback = OnOpenCoinsShop;
                _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                    NotEnoughCoinsPopUp.EPopupType.EPT_COINS, callback);
            }
            else if (errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN)
            {
                System.Action callback = OnOpenDiamondsShop;
                _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                    NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, callback);
            }

            UpdateSelectHighlight(vgsi);
        }

        /// <summary>
        /// Only sets whose whole set can be used can be worn; for other sets the click does
        /// nothing. A design analytics event is sent per category. SaveModel then stores and
        /// applies the set before the highlight and wear flags are refreshed.
        /// </summary>
        void OnWearClick(VirtualGoodSetInfo vgsi)
        {
            if (vgsi.m_canUseWholeSet)
            {
                if ( vgsi.m_modelCategory == EModelCategory.HUMANOID)
				{
					GameAnalyticsSDK.Events.GA_Design.NewEvent("Use:Outfit:" + vgsi.m_setID);
				}
				else if (vgsi.m_modelCategory == EModelCategory.BIKE)
				{
					GameAnalyticsSDK.Events.GA_Design.NewEvent("Use:Bike:" + vgsi.m_setID);
                }
                _outfitterModelHUD.SaveModel(vgsi);
                UpdateSelectHighlight(vgsi);
                UpdateHUDWear();
            }
        }

        /// <summary>
        /// On success, the last shown popup is hidden and a completion message appears. Every pool
        /// slot, hidden ones included, refreshes through UpdateHUD. Any non-success result is
        /// treated as a lack of coins and offers the coin shop.
        /// </summary>
        void OnBikeUpgradeClick(string bikeFrameKey)
        {
            EBuyVirtualGoodErrorCode errorCode = _vem.BuyBikeUpgrade(bikeFrameKey);
            if (errorCode == EBuyVirtualGoodErrorCode.SUCCESS)
            {
                _popupManager.HideLastPopup();
                _popupManager.ShowPopup(typeof(MessagePopUp), "UpgradeCompleted", true, true);
                for (int i = 0; i < _outfitBuyHUDPool.Length; i++)
                {
                    _outfitBuyHUDPool[i].UpdateHUD();
                }

                AchievementTracker at = ApplicationFactory.GetAchievementTracker();
                if (at != null)
                {
                    at.TestWithLocalProfile();
                }
            }
            else
            {
                System.Action callback = OnOpenCoinsShop;
                _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
                    NotEnoughCoinsPopUp.EPopupType.EPT_COINS, callback);
            }
        }
        
        /// <summary>
        /// Preview only: after a preview analytics event, the set is applied to the displayed model
        /// through SetModel, which does not write to the player profile.
        /// </summary>
        void OnFrameClick(VirtualGoodSetInfo vgsi)
        {
            if (vgsi.m_modelCategory == EModelCategory.HUMANOID)
            {
                GameAnalyticsSDK.Events.GA_Design.NewEvent("Preview:Outfit:" + vgsi.m_setID);
            }
            else if (vgsi.m_modelCategory == EModelCategory.BIKE)
            {
                GameAnalyticsSDK.Events.GA_Design.NewEvent("Preview:Bike:" + vgsi.m_setID);
            }


            UpdateSelectHighlight(vgsi);
            _outfitterModelHUD.SetModel(vgsi);
        }

        /// <summary>
        /// Previews from OnFrameClick change only the displayed model, so on leaving, the local
        /// player profile is handed to the customization serializer.
        /// </summary>
        void OnBackButtonPress()
        {
            _outfitterModelHUD.SetModelToPlayerProfile();
        }
        
	}
}
