/*
 * Builds the in-game store catalog and applies purchases against the player's nut and wrench
 * balances. The constructor registers color goods from the customization asset collection first,
 * because the model sets built next take the free colors and the color array. It then adds every
 * VirtualGood asset under Resources/VirtualGoods, updates set lock status from the profile and
 * loads saved purchase amounts. All goods share one id-keyed dictionary, with per-type arrays and
 * per-category set dictionaries beside it. CanBuyVirtualGood decides how an id can be paid for,
 * and BuyVirtualGood either charges coins and raises amounts or hands real-currency goods to the
 * IAP provider, whose result callback raises the amount later. Ownership is saved through
 * WritePurchaseSerializeInfo and reloaded whenever the purchase info deserializes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.IGP;
using Fenrivel.IGP.IAP;
using GameAnalyticsSDK.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class VirtualEconomicManager
    {
        // Variables
        private static readonly uint BASE_NUTS_PRICE = 100;
        /// <summary>
        /// A price is a tier times these bases, so tier 3 costs 300 nuts or 3 wrenches, and tier 0
        /// makes that currency free.
        /// </summary>
        private static readonly uint BASE_WRENCH_PRICE = 1;

        /// <summary>
        /// Keyed by set ID, so two sets with the same ID make the constructor throw.
        /// CanBuyVirtualGood and BuyVirtualGood look ids up here as well as in _allVirtualGood.
        /// </summary>
        private Dictionary<string, VirtualGoodSetInfo> _modelSetGood;
        /// <summary>
        /// Holds the same set objects as _modelSetGood, grouped by category. A category appears
        /// only if at least one set has it, so indexer lookups on a missing category throw.
        /// </summary>
        private Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> _modelSetGoodByCategory;
        /// <summary>
        /// Per category, this is the first free set met while iterating the customization set
        /// dictionary; later free sets of that category are ignored.
        /// </summary>
        private Dictionary<EModelCategory, VirtualGoodSetInfo> _defaultFreeGoodSet;

        /// <summary>
        /// Runtime color goods in the order of the collection's available colors; the same array is
        /// stored under COLOR in _allVirtualGoodByType.
        /// </summary>
        private VirtualGoodColor[] _customizeVirtualGoodColor;
        /// <summary>
        /// Maps each color mask to its free color good. A value is null when that color has no
        /// registered id matching its Color32 text (see GetVirtualGoodColor).
        /// </summary>
        private Dictionary<EColorMask, VirtualGoodColor> _defaultFreeGoodColor;

        /// <summary>
        /// MODEL holds every set part flattened into one array, COLOR holds the color array, and
        /// each other type holds the Resources-loaded goods of that type.
        /// </summary>
        private Dictionary<EVirtualGoodType, VirtualGood[]> _allVirtualGoodByType;
        /// <summary>
        /// Colors, set parts and Resources goods share one key space, so Dictionary.Add throws on
        /// any repeated id while the catalog is built.
        /// </summary>
        private Dictionary<string, VirtualGood> _allVirtualGood;

        private IIAPProvider _iapManager;
        private PlayerVirtualMoney _playerVirtualMoney;
        private CustomizeAssetCollection _customizeAssetCollection;

        private PlayerProfile _localProfile;
        private PurchaseSerializeInfo _purchaseSerializeInfo;

        /// <summary>
        /// Raised with the requested id after a virtual-currency or free purchase has been applied.
        /// It is not raised for real-currency purchases.
        /// </summary>
        public event Action<string> me_onBuyVirtualGoodByVirtualCurrency;

        // --------------------------------------------------------
        // Public  
        // --------------------------------------------------------
        public Dictionary<string, VirtualGoodSetInfo> m_modelSetGood
        {
            get { return _modelSetGood; }
        }

        public Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> m_modelSetGoodByCategory
        {
            get { return _modelSetGoodByCategory; }
        }

        public Dictionary<EModelCategory, VirtualGoodSetInfo> m_defaultFreeGoodSet
        {
            get { return _defaultFreeGoodSet; }
        }

        public VirtualGoodColor[] m_customizeVirtualGoodColor
        {
            get { return _customizeVirtualGoodColor; }
        }

        public Dictionary<EColorMask, VirtualGoodColor> m_defaultFreeGoodColor
        {
            get { return _defaultFreeGoodColor; }
        }

        public Dictionary<EVirtualGoodType, VirtualGood[]> m_allVirtualGoodByType
        {
            get { return _allVirtualGoodByType; }
        }

        public Dictionary<string, VirtualGood> m_allVirtualGood
        {
            get { return _allVirtualGood; }
        }

        public uint m_PlayerNutCoin
        {
            // Balances live in PlayerVirtualMoney and change there as soon as
            // ConsumeNutsAndWrenches or AddNutsAndWrenches run. The private setter keeps those as
            // the only writers in this class.
            get { return (uint)_playerVirtualMoney.m_playerNutCoin; }
            private set { _playerVirtualMoney.m_playerNutCoin = value; }
        }

        public uint m_PlayerWrenchCoin
        {
            get { return (uint)_playerVirtualMoney.m_playerWrenchCoin; }
            private set { _playerVirtualMoney.m_playerWrenchCoin = value; }
        }

        public bool m_loadingAWS { get; private set; }

        // Methods

        public int GetFullUpgradeBikeCount()
        {
            // Counts bike sets whose frame part has exactly level 7 in the local profile. Each
            // bike set must have a BIKE_FRAME part of type VirtualGoodBikePart, because otherwise
            // the as-cast yields null and reading m_id throws.
            int count = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.BIKE))
            {
                Dictionary<string, VirtualGoodSetInfo> goodSetInfoList = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach (var goodSetInfo in goodSetInfoList)
                {
                    VirtualGoodBikePart bikeVG = (goodSetInfo.Value.GetVirtualGoodPart(EPart.BIKE_FRAME)) as VirtualGoodBikePart;
                    if (_localProfile.GetBikeLevel(bikeVG.m_id) == 7)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public int GetOwnCostumeCount()
        {
            // Counts humanoid sets that are either wholly owned or free. It returns 0 when no
            // humanoid set was registered.
            int count = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.HUMANOID))
            {
                Dictionary<string, VirtualGoodSetInfo> goodSetInfoList = m_modelSetGoodByCategory[EModelCategory.HUMANOID];
                foreach (var goodSetInfo in goodSetInfoList)
                {
                    if (goodSetInfo.Value.m_canUseWholeSet || goodSetInfo.Value.m_isThisSetFree)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public int GetOwnBikeCount()
        {
            // Counts bike sets that are either wholly owned or free, in the same way as
            // GetOwnCostumeCount.
            int count = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.BIKE))
            {
                Dictionary<string, VirtualGoodSetInfo> goodSetInfoList = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach (var goodSetInfo in goodSetInfoList)
                {
                    if (goodSetInfo.Value.m_canUseWholeSet || goodSetInfo.Value.m_isThisSetFree)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public VirtualGoodColor GetVirtualGoodColor(Color32 color)
        {
            // Color goods are looked up by the Color32's ToString text, such as RGBA(255, 0, 0,
            // 255). A color is therefore found only when its registered id matches that text, and
            // a non-color good stored under that key also gives null.
            string key = color.ToString();
            if (_allVirtualGood.ContainsKey(key))
                return _allVirtualGood[key] as VirtualGoodColor;

            return null;
        }

        public VirtualGoodPart GetVirtualGoodPart(string partID)
        {
            // Returns null when the id is unknown or names a good that is not a part, such as a
            // color.
            if (_allVirtualGood.ContainsKey(partID))
                return _allVirtualGood[partID] as VirtualGoodPart;
            
            return null;
        }

        public VirtualGoodPart GetVirtualGoodPartByElementID(string elementID)
        {
            PartCustomElement part;

            // Resolves element ID, then PartCustomElement, then part id, then the registered part.
            // An unknown element gives null, but a known element whose part id is not registered
            // throws KeyNotFoundException.
            if(_customizeAssetCollection.m_customElementDict.TryGetValue(elementID, out part))
            {
                return _allVirtualGood[part.m_partId] as VirtualGoodPart;
            }

            return null;
        }

        public bool ValidateCustomSerializeInfo(CustomSerializeInfo customSerializeInfo)
        {
            // validate all of the element, make sure they are can be use!.
            Dictionary<EPart, string> elementDict = customSerializeInfo.m_elementDict;
            Dictionary<EPart, Dictionary<EColorMask, Color32>> colorDict = customSerializeInfo.m_colorDict;

            // Returns false at the first element or color that is unknown or neither owned nor
            // free. Empty dictionaries pass, so an empty customization validates as true.
            foreach (KeyValuePair<EPart, string> elementPairs in elementDict)
            {
                VirtualGoodPart vgp = GetVirtualGoodPartByElementID(elementPairs.Value);
                if (vgp == null || vgp.m_canUsed == false)
                {
                    return false;
                }
            }

            // validate all of the color, make sure they are can be use!.
            foreach (KeyValuePair<EPart, Dictionary<EColorMask, Color32>> colorPairs in colorDict)
            {
                foreach (KeyValuePair<EColorMask, Color32> maskColorPair in colorPairs.Value)
                {
                    VirtualGoodColor vgc = GetVirtualGoodColor(maskColorPair.Value);
                    if (vgc == null || vgc.m_canUsed == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // -------------------------------------------------------
        // Private 
        // -------------------------------------------------------
        public VirtualEconomicManager(IIAPProvider iapManager,
            PlayerVirtualMoney playerVirtualMoney, PurchaseSerializeInfo purchaseSerializeInfo, PlayerProfile localProfile,
            CustomizeAssetCollection customizeAssetCollection)
        {
            // Subscribing here means that every IAP result after construction reaches
            // OnPurchaseComplete and can raise an amount.
            iapManager.me_onPurchaseResult += OnPurchaseComplete;
            _iapManager = iapManager;
            _localProfile = localProfile;

            _purchaseSerializeInfo = purchaseSerializeInfo;
            // Each later deserialization of the purchase info resets every good's amount and
            // reloads it.
            _purchaseSerializeInfo.me_onDeserialize += OnDeserializePurchaseInfo;

            _customizeAssetCollection = customizeAssetCollection;

            _allVirtualGood = new Dictionary<string, VirtualGood>();
            _allVirtualGoodByType = new Dictionary<EVirtualGoodType, VirtualGood[]>();

            _playerVirtualMoney = playerVirtualMoney;

            m_loadingAWS = false;

            // Order matters here. Colors must exist before the sets, which take the free colors
            // and the color array, and the sets must exist before UpdateGoodSetStatus runs.
            // Amounts are read last so that ClearPurchase reaches every registered good. The ref
            // arguments are these same fields, so GetVirtualGoodColor already sees the colors
            // added inside the call.
            InitializeCustomizeVirtualGoodColor(_customizeAssetCollection, ref _allVirtualGood, ref _allVirtualGoodByType, out _defaultFreeGoodColor,  out _customizeVirtualGoodColor);
            InitializeVirtualGoodSet(iapManager, m_defaultFreeGoodColor, _customizeVirtualGoodColor, _customizeAssetCollection);
            InitializeOtherVirtualGood(ref _allVirtualGood, ref _allVirtualGoodByType);
            UpdateGoodSetStatus(localProfile);
            ReadPurchaseSerializeInfo(_purchaseSerializeInfo);
        }

        /// <summary>
        /// Each set computes its lock from the profile. m_lock then decides whether purchases of
        /// that set are paid in wrenches (locked) or in nuts (unlocked).
        /// </summary>
        private void UpdateGoodSetStatus(PlayerProfile playerProfile)
        {
            // update each virtual good set lock status.
            foreach (var pair in _modelSetGood)
            {
                pair.Value.UpdateLockStatus(playerProfile);
            }
        }

        private void InitializeVirtualGoodSet(IIAPProvider iapManager, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allVirtualGoodColor,
            CustomizeAssetCollection cac)
        {
            Dictionary<string, CustomizationSetInfo> customSetDict = cac.m_customSetDict;

            // All three set dictionaries are rebuilt here, and each part of each set is also added
            // to _allVirtualGood, which already holds the colors.
            _modelSetGood = new Dictionary<string, VirtualGoodSetInfo>();
            _modelSetGoodByCategory = new Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>>();
            _defaultFreeGoodSet = new Dictionary<EModelCategory, VirtualGoodSetInfo>();

            int totalLen = 0;
            foreach (KeyValuePair<string, CustomizationSetInfo> setPair in customSetDict)
            {
                CustomizationSetInfo setInfo = setPair.Value;
                VirtualGoodSetInfo goodSet = new VirtualGoodSetInfo(setInfo, defaultFreeGoodColor, allVirtualGoodColor, iapManager);

                _modelSetGood.Add(goodSet.m_setID, goodSet);

                EModelCategory category = goodSet.m_modelCategory;
                if (!_modelSetGoodByCategory.ContainsKey(goodSet.m_modelCategory))
                {
                    _modelSetGoodByCategory.Add(category, new Dictionary<string, VirtualGoodSetInfo>());
                }

                _modelSetGoodByCategory[category].Add(goodSet.m_setID, goodSet);

                // Register good dictionary by good ID.
                for (int i = 0; i < goodSet.m_virtualGoodParts.Length; ++i)
                {
                    VirtualGoodPart vgp = goodSet.m_virtualGoodParts[i];
                    _allVirtualGood.Add(vgp.m_id, vgp);
                }

                // The sum of part counts sizes the flat MODEL array; for example, two sets of 3
                // and 4 parts give 7 slots.
                totalLen += goodSet.m_virtualGoodParts.Length;
                
                // found all free virtual good set, this virtual good set can use almost everything, even on the store.
                if (!_defaultFreeGoodSet.ContainsKey(goodSet.m_modelCategory) && goodSet.m_isThisSetFree)
                {
                    _defaultFreeGoodSet.Add(goodSet.m_modelCategory, goodSet);
                }
            }
            // The second pass copies parts in _modelSetGood.Values order and fills exactly
            // totalLen slots, because no set is added between the two passes.
            VirtualGood[] virtualGoodParts = new VirtualGood[totalLen];
            int outIndex = 0;
            // Organizing virtual good by type.
            foreach (VirtualGoodSetInfo vgs in _modelSetGood.Values)
            {
                for (int i = 0; i < vgs.m_virtualGoodParts.Length; ++i)
                {
                    virtualGoodParts[outIndex] = vgs.m_virtualGoodParts[i];
                    outIndex++;
                }
            }
            _allVirtualGoodByType.Add(EVirtualGoodType.MODEL, virtualGoodParts);
        }

        private void InitializeOtherVirtualGood(ref Dictionary<string, VirtualGood> allVirtualGood, ref Dictionary<EVirtualGoodType, VirtualGood[]> allVirtualGoodByType)
        {
            Dictionary<EVirtualGoodType, List<VirtualGood>> curData = new Dictionary<EVirtualGoodType, List<VirtualGood>>();

            // Loads every VirtualGood asset under a Resources folder named VirtualGoods. Each
            // asset is grouped by m_type and registered by id, and an id already used by a color
            // or a part throws.
            UnityEngine.Object[] virtualGoodAtlas = Resources.LoadAll("VirtualGoods", typeof(VirtualGood));
            for (int i = 0; i < virtualGoodAtlas.Length; ++i)
            {
                VirtualGood vg = virtualGoodAtlas[i] as VirtualGood;

                if (!curData.ContainsKey(vg.m_type))
                {
                    curData.Add(vg.m_type, new List<VirtualGood>());
                }
                
                allVirtualGood.Add(vg.m_id, vg);
                curData[vg.m_type].Add(vg);
            }

            foreach (var pair in curData)
            {
                // ToArray copies each list, so clearing it afterwards leaves the stored array
                // intact. A type key that is already present, such as COLOR or MODEL, makes Add
                // throw.
                allVirtualGoodByType.Add(pair.Key, pair.Value.ToArray());
                pair.Value.Clear();
            }
            curData.Clear();
        }

        private void InitializeCustomizeVirtualGoodColor( CustomizeAssetCollection cac, 
            ref Dictionary<string, VirtualGood> allVirtualGood, ref Dictionary<EVirtualGoodType, VirtualGood[]> allVirtualGoodByType, 
            out Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, out VirtualGoodColor[] customizeVirtualGoodColor)
        {
            // Each available color becomes a runtime VirtualGoodColor that is non-consumable, has
            // a maximum amount of one and no icon, and is priced through its nut and wrench tiers.
            List<CustomizationColorInfo> allColorInfo = cac.m_availableColor;

            customizeVirtualGoodColor = new VirtualGoodColor[allColorInfo.Count];
            for (int i = 0; i < allColorInfo.Count; ++i)
            {
                VirtualGoodColor vgc = ScriptableObject.CreateInstance(typeof(VirtualGoodColor)) as VirtualGoodColor;
                CustomizationColorInfo cci = allColorInfo[i];

                vgc.m_color = cci.m_color;
                vgc.m_wrenchPriceTier = cci.m_wrenchPriceTier;
                vgc.m_nutPriceTier = cci.m_nutPriceTier;
                vgc.m_icon = null;

                vgc.m_type = EVirtualGoodType.COLOR;
                vgc.m_usedType = EVirtualGoodUsedType.NONCONSUMEABLE;

                vgc.m_id = cci.m_id;
                vgc.m_maxAmount = 1;
                customizeVirtualGoodColor[i] = vgc;
                allVirtualGood.Add(vgc.m_id, vgc);
            }
            // Uses the field directly; it is the same dictionary as the ref parameter when the
            // method is called from the constructor.
            _allVirtualGoodByType.Add(EVirtualGoodType.COLOR, customizeVirtualGoodColor);

            // Register free virtual good color.
            Dictionary<EColorMask, CustomizationColorInfo> defaultFreeColor = cac.m_defaultFreeColorInfo;
            defaultFreeGoodColor = new Dictionary<EColorMask, VirtualGoodColor>();

            foreach (KeyValuePair<EColorMask, CustomizationColorInfo> freeColorKvp in defaultFreeColor)
            {
                // Free colors are resolved through GetVirtualGoodColor, so each one depends on its
                // color's id matching the Color32 text. If it does not match, the mask maps to
                // null.
                VirtualGoodColor vgc = GetVirtualGoodColor(freeColorKvp.Value.m_color);
                defaultFreeGoodColor[freeColorKvp.Key] = vgc;
            }
        }

        /// <summary>
        /// Finds the set that contains a MODEL part by scanning humanoid sets first, then bike
        /// sets. Non-model goods and parts found in no set give null, and both categories must be
        /// registered or the indexer throws.
        /// </summary>
        public VirtualGoodSetInfo GetVirtualGoodSetInfo(VirtualGood vg)
        {
            if (vg.m_type == EVirtualGoodType.MODEL)
            {
                Dictionary<string, VirtualGoodSetInfo> humanoidSets = m_modelSetGoodByCategory[EModelCategory.HUMANOID];
                foreach (KeyValuePair<string, VirtualGoodSetInfo> setPair in humanoidSets)
                {
                    if (setPair.Value.ContainThisVirtualGoodPart(vg.m_id))
                    {
                        return setPair.Value;
                    }
                }
                Dictionary<string, VirtualGoodSetInfo> bikeSets = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach (KeyValuePair<string, VirtualGoodSetInfo> setPair in bikeSets)
                {
                    if (setPair.Value.ContainThisVirtualGoodPart(vg.m_id))
                    {
                        return setPair.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Static, so VirtualGood can turn its tiers into prices without a manager instance.
        /// </summary>
        public static uint GetNutsPrice(int tier)
        {
            return (uint)(BASE_NUTS_PRICE * (tier));
        }

        public static uint GetWrenchPrice(int tier)
        {
            return (uint)(BASE_WRENCH_PRICE * (tier));
        }

        public void OnApplicationQuit()
        {
        }

        /// <summary>
        /// A good id is checked first, and a set id only if no good has that id. For a good, a
        /// real-currency good that can still be bought goes to IAP; otherwise both balances must
        /// cover both prices. Failures are then reported in this order: limit reached, both coins
        /// short, wrenches short, nuts short. Example: with a nut price of 200, a wrench price of 0
        /// and 150 nuts held, the result is NOT_ENOUGH_NUT_COIN.
        /// </summary>
        public EBuyVirtualGoodErrorCode CanBuyVirtualGood(string id)
        {
            VirtualGood vg;
            if (_allVirtualGood.TryGetValue(id, out vg))
            {
                if (vg.m_canPurchaseMore && vg.m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
                {
                    return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_REAL_CURRENCY;
                }
                if (vg.m_canPurchaseMore && m_PlayerNutCoin >= vg.m_nutCoinPrice && m_PlayerWrenchCoin >= vg.m_wrenchCoinPrice)
                {
                    return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY;
                }
                if (!vg.m_canPurchaseMore)
                {
                    return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
                }
                if (m_PlayerNutCoin < vg.m_nutCoinPrice && m_PlayerWrenchCoin < vg.m_wrenchCoinPrice)
                {
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN;
                }
                if (m_PlayerWrenchCoin < vg.m_wrenchCoinPrice)
                {
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN;
                }
                if (m_PlayerNutCoin < vg.m_nutCoinPrice)
                {
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
                }
            }
            else
            {
                VirtualGoodSetInfo goodSet;
                if (_modelSetGood.TryGetValue(id, out goodSet))
                {
                    // A set is priced by its unowned parts only. A locked set needs the wrench
                    // total and an unlocked set the nut total, and the other currency is not
                    // checked. Example: an unlocked set with an unowned nut total of 300 and 250
                    // nuts held returns NOT_ENOUGH_NUT_COIN.
                    uint totalNutPrice = goodSet.m_unownedTotalNutPrice;
                    uint totalWrenchPrice = goodSet.m_unownedTotalWrenchPrice;
                    if (goodSet.m_canUseWholeSet)
                    {
                        return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
                    }
                    if ((goodSet.m_lock == false && m_PlayerNutCoin >= totalNutPrice) || (goodSet.m_lock == true && m_PlayerWrenchCoin >= totalWrenchPrice))
                    {
                        return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY;
                    }
                    if (goodSet.m_lock == true && m_PlayerWrenchCoin < totalWrenchPrice)
                    {
                        return EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN;
                    }
                    if (goodSet.m_lock == false && m_PlayerNutCoin < totalNutPrice)
                    {
                        return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
                    }
                }

            }
            // Only ids found in neither dictionary get here, because every branch above returns
            // for a known good or set.
            return EBuyVirtualGoodErrorCode.GOOD_ID_NOT_EXISTS;
        }

        public EBuyVirtualGoodErrorCode BuyBikeUpgrade(string bikeFrameKey)
        {
            // Raises a bike's level by one for nuts only. It reads and saves the profile returned
            // by ApplicationFactory, not _localProfile.
            PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
            int currentLevel = profile.GetBikeLevel(bikeFrameKey);

            ObjectUpgradeInfo[] upgradeInfoList = _customizeAssetCollection.GetObjectUpgradeInfoListByFrame(bikeFrameKey);

            // An unknown frame is reported with NOT_ENOUGH_NUT_COIN, the same code used for a
            // short balance.
            if (upgradeInfoList == null)
            {
                // bike frame not found.
                return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
            }

            // The length of the upgrade list bounds the level. With 8 entries, level 6 may go to
            // 7, but at level 7 the next index 8 is out of range and REACH_MAXIMUM_LIMIT is
            // returned.
            if ((currentLevel + 1) >= upgradeInfoList.Length)
            {
                // level is full.
                return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
            }

            uint coinRequired = PlayerProgressionInfo.GetCoinsRequiredForBikeUpgrade(currentLevel + 1, upgradeInfoList);
            // Coins are taken only if the whole amount is available. On failure, neither the
            // balance nor the level changes.
            if (!ConsumeNutsAndWrenches(coinRequired, 0))
            {
                // coins not enough.
                return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
            }

            // update player's profile.
            profile.SetBikeLevel(bikeFrameKey, currentLevel + 1);
            profile.SaveProfile();
            return EBuyVirtualGoodErrorCode.SUCCESS;
        }

        public EBuyVirtualGoodErrorCode BuyVirtualGood(string id, bool freePurchase = false)
        {
            // freePurchase enters the first branch whatever CanBuyVirtualGood returned.
            // Real-currency goods are passed to the IAP provider, and any other failure code is
            // returned unchanged.
            EBuyVirtualGoodErrorCode eBuyVirtualGoodErrorCode = CanBuyVirtualGood(id);
            if (eBuyVirtualGoodErrorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY || freePurchase == true)
            {
                // Buy with virtual currency.
                if (_modelSetGood.ContainsKey(id))
                {
                    VirtualGoodSetInfo goodSetInfo = _modelSetGood[id];

                    VirtualGoodPart[] actualPurchaseList = goodSetInfo.m_virtualGoodParts;
                    for (int i = 0; i < actualPurchaseList.Length; ++i)
                    {
                        // Only parts below their limit are charged and counted, so a partly owned
                        // set costs just its missing parts, matching the unowned totals checked in
                        // CanBuyVirtualGood. In this set branch, freePurchase skips the charges.
                        if (actualPurchaseList[i].m_canPurchaseMore)
                        {
                            if (!freePurchase)
                            {
                                if (goodSetInfo.m_lock)
                                {
                                    // The return value is ignored; CanBuyVirtualGood has already
                                    // confirmed the full unowned total in the set's currency.
                                    ConsumeNutsAndWrenches(0, actualPurchaseList[i].m_wrenchCoinPrice);
                                }
                                else
                                {
                                    ConsumeNutsAndWrenches(actualPurchaseList[i].m_nutCoinPrice, 0);
                                }
                            }
                            actualPurchaseList[i].m_amount++;
                        }
                    }

                    // Analytics report wrench spends as Diamond and nut spends as Coin, followed
                    // by the new owned count for the category.
                    if (goodSetInfo.m_modelCategory == EModelCategory.HUMANOID)
                    {
                        if (goodSetInfo.m_lock)
                        {
                            GA_Business.NewEvent("Diamond", (int)goodSetInfo.m_unownedTotalWrenchPrice, "Costume", goodSetInfo.m_setID, "CustomizationCart");
                        }
                        else
                        {
                            GA_Business.NewEvent("Coin", (int)goodSetInfo.m_unownedTotalNutPrice, "Costume", goodSetInfo.m_setID, "CustomizationCart");
                        }
                        GA_Design.NewEvent("OutfitCount:" + GetOwnCostumeCount());
                    }
                    else if (goodSetInfo.m_modelCategory == EModelCategory.BIKE)
                    {
                        if (goodSetInfo.m_lock)
                        {
                            GA_Business.NewEvent("Diamond", (int)goodSetInfo.m_unownedTotalWrenchPrice, "Costume", goodSetInfo.m_setID, "CustomizationCart");
                        }
                        else
                        {
                            GA_Business.NewEvent("Coin", (int)goodSetInfo.m_unownedTotalNutPrice, "Costume", goodSetInfo.m_setID, "CustomizationCart");
                        }
                        GA_Design.NewEvent("BikeCount:" + GetOwnBikeCount());
                    }

                    // Saving after each purchase keeps the purchase info and the profile in step
                    // with the new amounts.
                    SavePurchaseInfo();
                }
                else if (_allVirtualGood.ContainsKey(id))
                {
                    VirtualGood vg = _allVirtualGood[id];
                    VirtualGoodPart vgp = vg as VirtualGoodPart;
                    if (vgp != null)
                    {
                        // A lone part is paid in the currency set by its set's lock state. Its set
                        // must be registered under m_setID or the lookup throws.
                        VirtualGoodSetInfo goodSetInfo = _modelSetGood[vgp.m_setID];
                        if (goodSetInfo.m_lock == true)
                        {
                            ConsumeNutsAndWrenches(0, vgp.m_wrenchCoinPrice);
                            GA_Business.NewEvent("Diamond", (int)vgp.m_wrenchCoinPrice, goodSetInfo.m_modelCategory == EModelCategory.HUMANOID ? "Costume" : "Costume", vgp.m_id, "CustomizationCart");
                        }
                        else
                        {
                            ConsumeNutsAndWrenches(vgp.m_nutCoinPrice, 0);
                            GA_Business.NewEvent("Coin", (int)vgp.m_nutCoinPrice, goodSetInfo.m_modelCategory == EModelCategory.HUMANOID ? "Costume" : "Costume", vgp.m_id, "CustomizationCart");
                        }
                    }
                    else
                    {
                        // Other goods are charged both prices at once. Coin and Diamond events are
                        // sent only for nonzero prices.
                        ConsumeNutsAndWrenches(vg.m_nutCoinPrice, vg.m_wrenchCoinPrice);
                        if (vg.m_nutCoinPrice > 0)
                        {
                            GA_Business.NewEvent("Coin", (int)vg.m_nutCoinPrice, "Unknown", vg.m_id, "UnknownCart");
                        }
                        if (vg.m_wrenchCoinPrice > 0)
                        {
                            GA_Business.NewEvent("Diamond", (int)vg.m_wrenchCoinPrice, "Unknown", vg.m_id, "UnknownCart");
                        }
                    }

                    // The amount setter ignores values above a nonzero m_maxAmount, so at the cap
                    // the count stays where it is.
                    vg.m_amount++;

                    SavePurchaseInfo();
                }

                // Raised only on this branch, after the amounts have been saved.
                if (me_onBuyVirtualGoodByVirtualCurrency != null)
                {
                    me_onBuyVirtualGoodByVirtualCurrency(id);
                }
                return EBuyVirtualGoodErrorCode.SUCCESS;
            }
            else if (eBuyVirtualGoodErrorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_REAL_CURRENCY)
            {
                // Buy with real money currency.
                _iapManager.StartPurchaseProcess(id);
                // For real-currency goods, the amount is raised later by OnPurchaseComplete when
                // the IAP provider reports success.
                return EBuyVirtualGoodErrorCode.WAITING_PURCHASE_FROM_IAP;
            }

            return eBuyVirtualGoodErrorCode;
        }

        public bool ConsumeNutsAndWrenches(uint nutCount, uint wrenchCount)
        {
            // All-or-nothing: with 150 nuts and 2 wrenches, a request for 100 nuts and 3 wrenches
            // returns false and takes neither.
            if (m_PlayerNutCoin >= nutCount && m_PlayerWrenchCoin >= wrenchCount)
            {
                m_PlayerNutCoin -= nutCount;
                m_PlayerWrenchCoin -= wrenchCount;
                return true;
            }
            return false;
        }

        private void OnPurchaseComplete(string error, IProduct product)
        {
            // Failed or empty results are ignored. A success raises the amount of the good whose
            // id equals the product's m_mainID, but only while that amount is below m_maxAmount.
            if (!string.IsNullOrEmpty(error) || product == null)
            {
                return;
            }

            VirtualGood vg;
            if (_allVirtualGood.TryGetValue(product.m_mainID, out vg))
            {
                if (vg.m_amount < vg.m_maxAmount)
                {
                    vg.m_amount++;
                }
            }
        }

        public void AddNutsAndWrenches(uint nuts, uint wrenches)
        {
            m_PlayerNutCoin += nuts;
            m_PlayerWrenchCoin += wrenches;
        }

        // --------------------------------------------------------
        // Saving && Loading StoreItemSerializeInfo.
        // --------------------------------------------------------

        public void SavePurchaseInfo()
        {
            // Writes the current amounts into the shared purchase info, then saves the local
            // profile.
            WritePurchaseSerializeInfo(_purchaseSerializeInfo);
            _localProfile.SaveProfile();
        }

        private void ClearPurchase()
        {
            // Sets each good straight back to its minimum. This is needed because the amount
            // setter refuses to lower non-consumable goods.
            foreach(KeyValuePair<string, VirtualGood> itemKeyVgPair in _allVirtualGood)
            {
                itemKeyVgPair.Value.ResetAmount();
            }
        }

        private void OnDeserializePurchaseInfo(PurchaseSerializeInfo purchaseSerializeInfo)
        {
            ReadPurchaseSerializeInfo(purchaseSerializeInfo);
        }

        private void ReadPurchaseSerializeInfo(PurchaseSerializeInfo purchaseInfo)
        {
            // Resetting first makes goods that are absent from the saved data fall back to their
            // minimum.
            ClearPurchase();

            HashSet<string> modelSetKeys = purchaseInfo.m_buyModelSetKeys;
            Dictionary<string, int> itemKeyCountPairs = purchaseInfo.m_buyVirtualGoodAmounts;

            // A saved set key marks each part of that set as owned once; unknown keys are skipped.
            foreach (string modelSetKey in modelSetKeys)
            {
                if (_modelSetGood.ContainsKey(modelSetKey))
                {
                    VirtualGoodSetInfo goodSet = _modelSetGood[modelSetKey];
                    VirtualGoodPart[] virtualGoodParts = goodSet.m_virtualGoodParts;

                    for (int i = 0; i < virtualGoodParts.Length; ++i)
                    {
                        virtualGoodParts[i].m_amount = 1;
                    }
                }
            }

            // Per-good counts are applied after the set keys, so a saved count overrides the set's
            // value. Unknown ids are skipped, and the setter still rejects counts outside the
            // good's range.
            foreach (KeyValuePair<string, int> bougthItem in itemKeyCountPairs)
            {
                if (_allVirtualGood.ContainsKey(bougthItem.Key))
                {
                    _allVirtualGood[bougthItem.Key].m_amount = bougthItem.Value;
                }
            }
        }

        private void WritePurchaseSerializeInfo(PurchaseSerializeInfo purchaseInfo)
        {
            // Both collections are cleared and rebuilt from scratch, so the saved data mirrors
            // only the current amounts.
            HashSet<string> modelSetKeys = purchaseInfo.m_buyModelSetKeys;
            modelSetKeys.Clear();

            Dictionary<string, int> itemKeyCountPairs = purchaseInfo.m_buyVirtualGoodAmounts;
            itemKeyCountPairs.Clear();

            foreach (VirtualGoodSetInfo virtualGoodSet in m_modelSetGood.Values)
            {
                // Free sets are not saved, since they are usable without a purchase. A wholly
                // owned paid set is saved by its key alone.
                if (virtualGoodSet.m_canUseWholeSet && !virtualGoodSet.m_isThisSetFree)
                {
                    modelSetKeys.Add(virtualGoodSet.m_setID);
                }
            }

            foreach (VirtualGood vg in m_allVirtualGood.Values)
            {
                VirtualGoodPart vgp = vg as VirtualGoodPart;
                // Parts of a wholly owned set are saved through the set key; a part bought alone
                // is written here.
                if (vgp == null || !m_modelSetGood[vgp.m_setID].m_canUseWholeSet)
                {
                    // Only counts above the minimum are stored, since ClearPurchase restores the
                    // minimum on load.
                    if (vg.m_amount > vg.m_minAmount)
                        itemKeyCountPairs.Add(vg.m_id, vg.m_amount);
                }
            }
        }
    }
}
