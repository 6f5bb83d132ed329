/*
 * Places pickups (coins, score items, energy cans, power-ups and a wrench) on newly added track
 * blocks and tracks the play time and distance that decide when they appear. The owner must call
 * SetGameInformation before any block is generated, because the generation methods read play time,
 * difficulty, skills and the fast-start flag from it. Per block, GenerateItemsOnBlock lays coins
 * or score items along the path's coin spline, then tries an energy item, and tries a power-up
 * only if no energy item was placed. Energy and power-up timing share a scheme: a play-time stamp,
 * a waiting window, and a stamp that advances after each placement. Tutorial mode pins those
 * stamps to the current time, and Reset zeroes them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using PathologicalGames;
using Fenrivel.Items;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Brooster;

namespace Fenrivel.Level {
    /// <summary>
    /// Item placement manager.
    /// </summary>
    public class ItemPlacementManager : MonoBehaviour {

        #region constants
        private enum EColumnType {
            ECT_INVALID,
            ECT_NAME,
            ECT_DURATION1,
            ECT_DURATION2,
            ECT_DURATION3,
            ECT_DURATION4,
            ECT_DURATION5,
        }

        private enum EDataSectionType {
            EDST_INVALID,
            EDST_ITEM_DATA,
        }

        private const int START_UP_COIN_COUNT = 100000000;
        private const int MINIMUM_NUM_OF_COINS = 10;
        private const int MAX_COINS_PER_LINE = 10;

        /// <summary>
        /// check this distance and determine if we need to spawn an item.
        /// </summary>
        private const float COIN_DISTANCE_RATIO = 0.5f;

        /// <summary>
        /// Spacing in world units between consecutive spline items; score items use three quarters
        /// of it (1.125), and forest downhill turns replace it with 2.25.
        /// </summary>
        private const float COIN_GAP = 1.5f;

        /// <summary>
        /// Added to m_energySpawnDuration after each regular energy item and capped by
        /// _maxEnergySpawnDuration; with the defaults the interval goes 30, 31, 32 and so on up to
        /// 35.
        /// </summary>
        private const float ENERGY_SPAWN_INCREASE_DURATION = 1.0f;
        /// <summary>
        /// Added to both power-up windows after each placed power-up, capped by
        /// _limitMaximumPlayTimeForPlaceItem.
        /// </summary>
        private const float POWER_ITEM_SPAWN_INCREASE_DURATION = 0.5f;

        #endregion constants

        #region private fields

        /// <summary>
        /// Source of play time, total distance, difficulty info, the skill manager and the
        /// fast-start flag. Update returns early while it is null, but the creation methods
        /// dereference it directly.
        /// </summary>
        private IGameInformation _gameInformaiton;

        #endregion private fields

        #region public fields

        /// <summary>
        /// coins
        /// </summary>
        public Transform m_coinPrefabs;
        /// <summary>
        /// Prefabs for the ENCT_2 and ENCT_3 coin types drawn in CreateCoinOnBlock; m_coinPrefabs
        /// serves ENCT_1.
        /// </summary>
        public Transform m_blueCoinPrefab;
        public Transform m_redCoinPrefab;
        /// <summary>
        /// Placed by GenerateWrenchItem with Instantiate rather than from the pool; when null, that
        /// method never places a wrench.
        /// </summary>
        public Transform m_wrenchPrefab;

        /// <summary>
        /// energy prefab
        /// </summary>
        public Transform m_energyItemPrefab;

        /// <summary>
        /// score item prefab
        /// </summary>
        public Transform m_scoreItemPrefab;

        /// <summary>
        /// item prefabs.
        /// </summary>
        public ItemBase[] m_itemPrefabs;

        /// <summary>
        /// energy spawn duration.
        /// </summary>
        public float m_energySpawnDuration = 30.0f;

        /// <summary>
        /// maximum energy spawn duration.
        /// </summary>
        [SerializeField]
        private float _maxEnergySpawnDuration = 35.0f;

        /// <summary>
        /// minimum play time to place an item
        /// </summary>
        public float m_minimumPlayTimeForPlaceItem = 30.0f;

        /// <summary>
        /// maximum play time to place an item
        /// </summary>
        public float m_maximumPlayTimeForPlaceItem = 60.0f;

        /// <summary>
        /// Cap for both power-up windows as they grow. Growth only happens while
        /// m_maximumPlayTimeForPlaceItem is below this value, so with both at their default of 60
        /// the windows stay fixed.
        /// </summary>
        [SerializeField]
        private float _limitMaximumPlayTimeForPlaceItem = 60.0f;

        /// <summary>
        /// min time(play time) since a wrench item last appeared, to place wrench item
        /// </summary>
        private float _minimumPlayTimeForPlaceWrench = 36000.0f;

        /// <summary>
        /// max time(play time) since a wrench item last appeared, to place wrench item
        /// </summary>
        private float _maximumPlayTimeForPlaceWrench = 72000.0f;

        /// <summary>
        /// special item disable
        /// </summary>
        public bool m_speacialItemDisable = false;

        #endregion public fields

        #region private fields

        /// <summary>
        /// last checked and played distance to verify if we need to spawn an item or not.
        /// </summary>
        private float _lastCheckedDistance;

        /// <summary>
        /// distance unused item placment
        /// </summary>
        private float _unusedDistance;

        /// <summary>
        /// on tutorial??
        /// </summary>
        private bool _onTutorial = false;

        /// <summary>
        /// last checked play time.
        /// </summary>
        private float _lastPlayTime;

        /// <summary>
        /// base play time to generate another item.
        /// </summary>
        private float _baseItemPlacedPlaytimeStamp;

        /// <summary>
        /// base play time to generate another energy item.
        /// </summary>
        private float _baseEnergyPlacedPlaytimeStamp;

        /// <summary>
        /// total play time since a wrench item was dropped last.
        /// </summary>
        private float _totalPlayTimeSinceWrenchDropped;

        /// <summary>
        /// Weight per coin type, filled from the skill manager on the first coin placement and then
        /// kept; Reset does not clear it. _coinRandomMaxNumber holds the sum of the weights.
        /// </summary>
        Dictionary<ItemCoin.ENutCoinType, int> _coinsRatio;
        int _coinRandomMaxNumber;

        /// <summary>
        /// Created in Awake. Every pooled item spawns from it, and coins, score items and power-ups
        /// receive it through Initialize.
        /// </summary>
        SpawnPool _itemPool;

        #endregion private fields

        #region property

        #endregion property



        #region MonoBehaviour

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        void Awake() {
            // Created in Awake so the pool exists before Start and before any generation call.
            _itemPool = PoolManager.Pools.Create("ItemPool");
            _onTutorial = false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start() {
            // Zeroes the distance and time stamps so the first energy and power-up timers count
            // from play time zero.
            Reset();
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        void Update() {

            // While the tutorial runs, the energy stamp follows the current play time, so the
            // first regular energy item comes m_energySpawnDuration after the tutorial ends.
            if (_onTutorial) {
                _baseEnergyPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
            }

            // Distance is added only while total distance has not gone backwards. Example: last
            // 100 and now 112 adds 12. If the total drops, nothing is added until it climbs back
            // past _lastCheckedDistance.
            if (_gameInformaiton != null &&
                _gameInformaiton.m_totalDistance >= _lastCheckedDistance) {
                _unusedDistance += _gameInformaiton.m_totalDistance - _lastCheckedDistance;
                _lastCheckedDistance = _gameInformaiton.m_totalDistance;
                // Subtracts only once per frame, so 26 becomes 6. A single jump larger than 40
                // would leave the value above 20 until later frames.
                if (_unusedDistance > 20.0f) {
                    // to avoid floating point errors.
                    _unusedDistance -= 20.0f;
                }
            }

            if (_gameInformaiton == null) {
                return;
            }
            // Only positive deltas feed the wrench timer, so a lower played time, as at a new run,
            // never subtracts from it; _lastPlayTime still follows the new value.
            float playTimeDelta = _gameInformaiton.m_playedTime - _lastPlayTime;
            if (playTimeDelta > 0.0f) {
                _totalPlayTimeSinceWrenchDropped += playTimeDelta;
            }
            _lastPlayTime = _gameInformaiton.m_playedTime;
        }

        #endregion MonoBehaviour

        #region methods

        /// <summary>
        /// Sets the game information.
        /// </summary>
        public void SetGameInformation(IGameInformation gameInformation) {
            // Call before any block is generated; CreateCoin, CreateScoreItem and the generators
            // read fields from this object without a null check.
            _gameInformaiton = gameInformation;
        }

        /// <summary>
        /// While set, Update pins the energy stamp and GenerateSpecialItems pins the power-up stamp
        /// to the current play time.
        /// </summary>
        public void OnTutorialStart() {
            _onTutorial = true;
        }

        public void OnTutorailEnd() {
            _onTutorial = false;
        }

        #region private methods

        /// <summary>
        /// Create a new coin transform.
        /// </summary>
        /// <returns>The coin.</returns>
        private Transform CreateCoin(Transform coinPrefab) {
            // Returns null when the prefab is null, which happens when the weighted draw picks no
            // type. Each pooled instance is initialized with this manager and the pool, enabled,
            // given the current difficulty info and then reset.
            Transform newTransform = null;
            if (coinPrefab != null) {
                newTransform = _itemPool.Spawn(coinPrefab);
                ItemCoin newCoin = newTransform.GetComponent(typeof(ItemCoin)) as ItemCoin;
                newCoin.Initialize(this, _itemPool);
                newCoin.enabled = true;
                newCoin.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;
                newCoin.Reset();
            }


            return newTransform;
        }

        /// <summary>
        /// Same spawn and set-up order as CreateCoin, for score items.
        /// </summary>
        private Transform CreateScoreItem(Transform scoreItemPrefab) {
            Transform newTransform = null;
            if (scoreItemPrefab != null) {
                newTransform = _itemPool.Spawn(scoreItemPrefab);
                ItemScore newScoreItem = newTransform.GetComponent(typeof(ItemScore)) as ItemScore;
                newScoreItem.Initialize(this, _itemPool);
                newScoreItem.enabled = true;
                newScoreItem.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;
                newScoreItem.Reset();
            }
            return newTransform;
        }

        /// <summary>
        /// Creates the item on block.
        /// create a new item on a specified block.
        /// </summary>
        void CreateScoreItemOnBlock(InstanceBlockInfo placingCoinsBlock, Vector3 position) {
            // Parenting happens before the position is set, so the item keeps the exact world
            // position passed in.
            Transform newScoreItem = CreateScoreItem(m_scoreItemPrefab);
            if (newScoreItem != null) {
                newScoreItem.parent = placingCoinsBlock.m_blockTransform;
                newScoreItem.position = position;
            }
        }

        /// <summary>
        /// Create coin.
        /// create a new coin of a randomly drawn type and put it on a block.
        /// </summary>
        void CreateCoinOnBlock(InstanceBlockInfo placingCoinsBlock, Vector3 position) {

            // Built once, on the first coin. Example: weights 70, 20 and 10 give a total of 100.
            if (_coinsRatio == null) {
                int coinMultiply;
                _coinsRatio = new Dictionary<ItemCoin.ENutCoinType, int>();
                _coinRandomMaxNumber = 0;
                _gameInformaiton.m_skillManager.GetCoinSkillInfo(out coinMultiply, _coinsRatio);

                foreach (KeyValuePair<ItemCoin.ENutCoinType, int> pair in _coinsRatio) {
                    _coinRandomMaxNumber += pair.Value;
                }
            }

            Transform coinTransform = null;
            // Weighted draw; the integer Random.Range excludes its maximum. With weights 70, 20
            // and 10, a roll of 85 goes 85-70=15, then 15-20=-5, which is below zero and picks
            // ENCT_2, the blue coin. If no weight takes rand below zero, coinTransform stays null
            // and no coin is placed.
            int rand = UnityEngine.Random.Range(0, _coinRandomMaxNumber);
            foreach (KeyValuePair<ItemCoin.ENutCoinType, int> pair in _coinsRatio) {
                rand -= pair.Value;
                if (rand < 0) {
                    switch (pair.Key) {
                        case ItemCoin.ENutCoinType.ENCT_1:
                            coinTransform = m_coinPrefabs;
                            break;
                        case ItemCoin.ENutCoinType.ENCT_2:
                            coinTransform = m_blueCoinPrefab;
                            break;
                        case ItemCoin.ENutCoinType.ENCT_3:
                            coinTransform = m_redCoinPrefab;
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }

            Transform newCoinTransform = CreateCoin(coinTransform);


            if ((newCoinTransform)) {
                // Coins go under the block's m_instance transform, while score and energy items
                // use m_blockTransform. Coins sit 0.25 above the spline point.
                newCoinTransform.parent = placingCoinsBlock.m_instance.transform;
                position.y += 0.25f;
                newCoinTransform.position = position;
            }
        }

        /// <summary>
        /// Generates an item when the player destroy the vehicles.
        /// </summary>
        /// <param name="position">Vehicle position.</param>
        /// <param name="forwardVector">Forward vector.</param>
        /// <param name="speed">Speed.</param>
        public void GenerateItemsFromSmashed(Vector3 position, Vector3 forwardVector, float speed, bool wrenchGenerated, Dictionary<ItemCoin.ENutCoinType, int> coinsRatio) {
            position.y += 1.0f;
            forwardVector.y = 0.0f;

            // Spawns five basic coins at a point one unit above the vehicle. Their auto-collect
            // delays are 0, 0.05, 0.1, 0.15 and 0.2 seconds, so they are gathered one after
            // another.
            for (int i = 0; i < 5; ++i) {
                Transform newCoin = CreateCoin(m_coinPrefabs);
                newCoin.position = position;
                ItemCoin itemCoin = newCoin.GetComponent(typeof(ItemCoin)) as ItemCoin;
                if (itemCoin != null) {
                    itemCoin.m_gameDifficultyInfo = _gameInformaiton.m_difficultyInfo;
                }
                itemCoin.SetAutoCollect(i * 0.05f);
            }
        }

        /// <summary>
        /// Generates the items on a block.
        /// </summary>
        /// <param name="path">Path.</param>
        public void GenerateItemsOnBlock(BlockPath path) {
            // The order matters: spline items always come first. A power-up is tried only when no
            // energy item was placed on this block and the fast-start effect is off, so a block
            // never gets both from this path.
            GenerateCommonItems(path);
            bool itemPlaced = GenerateEnergyItem(path);
            if (!_gameInformaiton.m_haveFastStartEffect && !itemPlaced) {
                itemPlaced = GenerateSpecialItems(path);
            }
        }

        /// <summary>
        /// Generates the wrench item.
        /// </summary>
        bool GenerateWrenchItem(BlockPath path) {

            // Nothing happens until 36000 seconds of play have built up since the last wrench.
            if (_totalPlayTimeSinceWrenchDropped < _minimumPlayTimeForPlaceWrench ||
                m_wrenchPrefab == null) {
                return false;
            }

            // Cubic ramp over the 36000 to 72000 window. At 54000 the ratio is 0.5 and the chance
            // is 12.5, so each roll passes on values 0 to 12 (13 in 100). All five rolls must
            // pass, which gives about 0.13^5. From 72000 on, every roll passes.
            float probability = (_totalPlayTimeSinceWrenchDropped - _minimumPlayTimeForPlaceWrench) / (_maximumPlayTimeForPlaceWrench - _minimumPlayTimeForPlaceWrench);
            probability = probability * probability * probability * 100.0f;
            for (int i = 0; i < 5; ++i) {
                int randomValue = UnityEngine.Random.Range(0, 100);
                if (randomValue > probability) {
                    return false;
                }
            }

            // Uses the newest block. The timer resets only when a special-item location exists and
            // the wrench is actually placed.
            InstanceBlockInfo latestInstanceBlock = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];
            if (latestInstanceBlock.m_specialItemLocations.Count > 0) {
                int specialItemLocIndex = Random.Range(0, latestInstanceBlock.m_specialItemLocations.Count);
                GameObject specialItem = GameObject.Instantiate(m_wrenchPrefab.gameObject) as GameObject;
                specialItem.transform.parent = latestInstanceBlock.m_instance.transform;
                specialItem.transform.position = latestInstanceBlock.m_specialItemLocations[specialItemLocIndex].position;

                _totalPlayTimeSinceWrenchDropped = 0.0f;
            }

            return true;
        }

        /// <summary>
        /// True once m_energySpawnDuration seconds of play have passed since the energy stamp.
        /// Example: stamp 30 and duration 31 become due at play time 61.
        /// </summary>
        public bool ShouldSpawnEnergyItem() {
            if (_gameInformaiton.m_playedTime - _baseEnergyPlacedPlaytimeStamp < m_energySpawnDuration ||
               m_itemPrefabs == null) {
                return false;
            }
            return true;
        }

        bool GenerateEnergyItem(BlockPath path) {
            // An empty path places nothing.
            if (path.m_blockInstanceList.Count <= 0) {
                return false;
            }

            InstanceBlockInfo latestInstanceBlock = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];

            // Tutorial blocks get one energy item at each marked location, worth 5 energy. The
            // method returns false and leaves the energy stamp alone, so the regular schedule is
            // unaffected and a power-up may still be tried.
            if (latestInstanceBlock.m_tutorEnergyCanLocations.Count > 0) {
                for (int i = 0; i < latestInstanceBlock.m_tutorEnergyCanLocations.Count; ++i) {
                    Transform newEnergyItem = _itemPool.Spawn(m_energyItemPrefab);
                    newEnergyItem.parent = latestInstanceBlock.m_blockTransform;
                    newEnergyItem.position = latestInstanceBlock.m_tutorEnergyCanLocations[i].position;

                    ItemEnergy energyItem = newEnergyItem.gameObject.GetComponent(typeof(ItemEnergy)) as ItemEnergy;
                    if (energyItem != null) {
                        energyItem.m_energyTimes = 5.0f;
                    }
                }
                return false;
            }

            if (!ShouldSpawnEnergyItem()) {
                return false;
            }

            // Only easy blocks whose type allows special items receive the regular energy item.
            // Otherwise the timer stays due, and the next generated block is checked again.
            if (BlockInfo.CanPlaceSpecialItems(latestInstanceBlock.m_blockType) && latestInstanceBlock.m_difficulty == EDifficultyScore.EASY) {

                Transform newEnergyItem = _itemPool.Spawn(m_energyItemPrefab);
                newEnergyItem.parent = latestInstanceBlock.m_blockTransform;

                // The item goes on the last safe point; without safe points it falls back to the
                // last ordinary point.
                if (latestInstanceBlock.m_safePoints.Count > 0) {
                    int backPointIndex = latestInstanceBlock.m_safePoints.Count - 1;
                    newEnergyItem.position = latestInstanceBlock.m_safePoints[backPointIndex].position;
                } else {
                    int backPointIndex = latestInstanceBlock.m_points.Count - 1;
                    newEnergyItem.position = latestInstanceBlock.m_points[backPointIndex].position;
                }

                //elephant block
                if (latestInstanceBlock.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT) {
                    // Elephant blocks get two extra items at plus and minus 2.5 in local x around
                    // the first one. Only the first one has m_energyTimes set below.
                    Transform newEnergyItem2 = _itemPool.Spawn(m_energyItemPrefab);
                    newEnergyItem2.parent = latestInstanceBlock.m_blockTransform;
                    Vector3 leftPos = newEnergyItem.localPosition;
                    leftPos.x += 2.5f;
                    newEnergyItem2.localPosition = leftPos;

                    Transform newEnergyItem3 = _itemPool.Spawn(m_energyItemPrefab);
                    newEnergyItem3.parent = latestInstanceBlock.m_blockTransform;
                    leftPos.x -= 5f;
                    newEnergyItem3.localPosition = leftPos;
                }

                ItemEnergy energyItem = newEnergyItem.gameObject.GetComponent(typeof(ItemEnergy)) as ItemEnergy;
                if (energyItem != null) {
                    energyItem.m_energyTimes = 1.0f;
                }

                // The stamp advances by the interval rather than jumping to now, so a late
                // placement does not shift the schedule. Example: stamp 0 and duration 30, placed
                // at 34, give stamp 30 and duration 31; the next item is due at 61.
                _baseEnergyPlacedPlaytimeStamp += m_energySpawnDuration;
                m_energySpawnDuration = Mathf.Min(m_energySpawnDuration + ENERGY_SPAWN_INCREASE_DURATION, _maxEnergySpawnDuration);

                return true;
            }

            return false;
        }

        bool GenerateSpecialItems(BlockPath path) {

            // Keeps the power-up timer from running during the tutorial.
            if (_onTutorial) {
                _baseItemPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
            }

            bool isItemPlaced = false;
            if (m_speacialItemDisable)
                return isItemPlaced;
            // Nothing is placed until the minimum window has passed since the stamp, or when the
            // power-up list is missing or empty.
            if (_gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp < m_minimumPlayTimeForPlaceItem ||
                m_itemPrefabs == null ||
                m_itemPrefabs.Length == 0) {
                return isItemPlaced;
            }

            // The chance grows with the cube of the time past the minimum, scaled by the
            // min-to-max window. With a 30 to 60 window and 45 seconds elapsed, the ratio is 0.5
            // and the chance is 12.5; from 60 seconds it is 100 or more, so every roll passes.
            float probability = (_gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp - m_minimumPlayTimeForPlaceItem) / (m_maximumPlayTimeForPlaceItem - m_minimumPlayTimeForPlaceItem);
            probability = probability * probability * probability * 100.0f;
            // All five rolls must pass, each on a value from 0 to 99 no greater than the
            // probability.
            for (int i = 0; i < 5; ++i) {
                int randomValue = UnityEngine.Random.Range(0, 100);
                if (randomValue > probability) {
                    return isItemPlaced;
                }
            }

            if (path.m_blockInstanceList.Count == 0) {
                return isItemPlaced;
            }

            InstanceBlockInfo latestInstanceBlock = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];
            // Difficulty here comes from the prefab's m_difficultyScore, while the energy check
            // uses the instance's m_difficulty.
            if (BlockInfo.CanPlaceSpecialItems(latestInstanceBlock.m_blockType) && latestInstanceBlock.m_prefabBlockInfo.m_difficultyScore == EDifficultyScore.EASY) {
                // Picks a random prefab and a random point on the newest block, and lifts the item
                // 0.1 above that point.
                int itemIndex = UnityEngine.Random.Range(0, m_itemPrefabs.Length);
                int positionIndex = UnityEngine.Random.Range(0, latestInstanceBlock.m_points.Count);
                Transform newItem = _itemPool.Spawn(m_itemPrefabs[itemIndex].transform);

                newItem.parent = latestInstanceBlock.m_instance.transform;
                newItem.position = latestInstanceBlock.m_points[positionIndex].position + Vector3.up * 0.1f;
                // if left point is available, set the rotate the special item.
                if (latestInstanceBlock.m_points.Count >= 2) {
                    // The item faces the direction from the first point to the second.
                    Transform cornerPoint = latestInstanceBlock.m_points[0];
                    Transform edgePoint = latestInstanceBlock.m_points[1];
                    Vector3 forwardDir = edgePoint.position - cornerPoint.position;
                    forwardDir.Normalize();
                    newItem.rotation = Quaternion.LookRotation(forwardDir);
                }

                ItemBase powerUpItem = newItem.GetComponent(typeof(ItemBase)) as ItemBase;
                if (powerUpItem) {
                    PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
                    // Power-ups last 5 seconds, or 10 when the power-up-time brooster is available
                    // or activated. Only armor, magnet and fast-forward items are initialized with
                    // this duration here.
                    float duration = 5f;
                    if (profile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME) ||
                        profile.IsBroosterActivated(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME)) {
                        duration = 10f;
                    }

                    if (powerUpItem.GetItemType() == ItemBase.EItemtype.ESIT_ARMOR) {
                        ItemArmor armorItem = (ItemArmor)powerUpItem;
                        armorItem.Initialize(this, _itemPool, duration);
                    } else if (powerUpItem.GetItemType() == ItemBase.EItemtype.ESIT_MAGNET) {
                        ItemMagnet magnetItem = (ItemMagnet)powerUpItem;
                        magnetItem.Initialize(this, _itemPool, duration);
                    } else if (powerUpItem.GetItemType() == ItemBase.EItemtype.ESIT_FAST_FORWARD) {
                        ItemFastForward fastForwardItem = (ItemFastForward)powerUpItem;
                        fastForwardItem.Initialize(this, _itemPool, duration);
                    }
                }

                // Both windows grow by 0.5 only while the maximum is below the limit. Example with
                // a limit of 70: 30/60 becomes 30.5/60.5.
                if (m_maximumPlayTimeForPlaceItem < _limitMaximumPlayTimeForPlaceItem) {
                    m_minimumPlayTimeForPlaceItem = Mathf.Min(m_minimumPlayTimeForPlaceItem + POWER_ITEM_SPAWN_INCREASE_DURATION, _limitMaximumPlayTimeForPlaceItem);
                    m_maximumPlayTimeForPlaceItem = Mathf.Min(m_maximumPlayTimeForPlaceItem + POWER_ITEM_SPAWN_INCREASE_DURATION, _limitMaximumPlayTimeForPlaceItem);
                }

                // Placed inside the maximum window, the stamp advances by that window, using the
                // value after growth. Example: stamp 0, max 60, placed at 50: the new stamp is 60,
                // and the next try opens at 90. Placed at 75, the stamp becomes 75.
                if (_gameInformaiton.m_playedTime - _baseItemPlacedPlaytimeStamp < m_maximumPlayTimeForPlaceItem) {
                    _baseItemPlacedPlaytimeStamp += m_maximumPlayTimeForPlaceItem;
                } else {
                    _baseItemPlacedPlaytimeStamp = _gameInformaiton.m_playedTime;
                }

                // Keeps the energy interval within its cap.
                m_energySpawnDuration = Mathf.Min(m_energySpawnDuration, _maxEnergySpawnDuration);
            }

            isItemPlaced = true;

            return isItemPlaced;
        }

        /// <summary>
        /// Turns the path's pending coin points into spline nodes, then walks only the newly added
        /// segments and drops items at fixed spacing. Leftover distance carries into the next
        /// segment, so the spacing stays even across node boundaries.
        /// </summary>
        void GenerateCommonItems(BlockPath path) {
            if (path.m_blockInstanceList.Count > 0) {

                if (path.m_unusedCoinPoints.Count > 0) {
                    InstanceBlockInfo latestInstanceBlock = path.m_blockInstanceList[path.m_blockInstanceList.Count - 1];

                    // add spline points.
                    int splineNodeCount = Mathf.Max(0, path.m_coinSpline.m_nodeCount - 1);
                    foreach (Vector3 pos in path.m_unusedCoinPoints) {
                        if (path != null)
                            path.m_coinSpline.AddPoint(pos);
                    }
                    path.m_unusedCoinPoints.Clear();

                    // put a new coin on the block
                    int backupNodeCount = path.m_coinSpline.m_nodeCount - 1;
                    if (splineNodeCount >= 0 && backupNodeCount > splineNodeCount) {
                        float gap;
                        if (latestInstanceBlock.m_blockCategory == BlockInfo.EBlockCategory.FOREST_DOWNHILL &&
                            (latestInstanceBlock.m_blockType == BlockInfo.EBlockType.TURN_LEFT ||
                                latestInstanceBlock.m_blockType == BlockInfo.EBlockType.TURN_RIGHT)) {
                            gap = 2.25f;
                        } else {
                            gap = COIN_GAP;
                        }
                        // Carries the remainder forward. Example: a segment 4 long with gap 1.5
                        // places items at 0, 1.5 and 3; loc ends at 4.5, so the next segment
                        // starts at 0.5.
                        float overlapping = 0.0f;
                        for (int i = splineNodeCount; i <= backupNodeCount - 1; i++) {
                            Vector3 startPos = path.m_coinSpline.GetPoint(i, 0.0f);
                            Vector3 endPos = path.m_coinSpline.GetPoint(i + 1, 0.0f);
                            float distance = (endPos - startPos).magnitude;

                            float loc = overlapping;
                            while (loc < distance) {
                                float ratio = loc / distance;
                                // The running count picks the item type. Items 0 to 10 and from 15
                                // on are score items; only items 11 to 14 are coins. The position
                                // comes from the interpolation parameter along segment i.
                                if (path.m_coinCount > 10 &&
                                    path.m_coinCount < 15) {
                                    CreateCoinOnBlock(latestInstanceBlock, path.m_coinSpline.GetPoint(i, ratio));
                                    loc += gap;
                                } else {
                                    CreateScoreItemOnBlock(latestInstanceBlock, path.m_coinSpline.GetPoint(i, ratio));
                                    loc += gap * 0.75f;
                                }
                                path.m_coinCount++;
                            }
                            overlapping = loc - distance;
                        }
                    }
                    // After more than 10 items, the chain restarts unless the newest block is a
                    // turning block. On a turning block, the spline and count carry into the next
                    // block.
                    if (path.m_coinCount > 10 && !BlockInfo.IsTurningBlock(latestInstanceBlock.m_blockType)) {
                        path.m_coinCount = 0;
                        path.m_coinSpline.Clear();
                        path.m_unusedCoinPoints.Clear();
                    }
                } else {
                    // A block with no pending points ends the chain, so the next points start a
                    // fresh spline and count.
                    path.m_unusedCoinPoints.Clear();
                    path.m_coinSpline.Clear();
                    path.m_coinCount = 0;
                }
            }
        }

        /// <summary>
        /// Only the distance and time stamps are cleared. The wrench timer, the energy interval,
        /// the power-up windows and the coin weights keep their values.
        /// </summary>
        public void Reset() {
            _unusedDistance = 0.0f;
            _lastCheckedDistance = 0.0f;
            _lastPlayTime = 0.0f;
            _baseItemPlacedPlaytimeStamp = 0.0f;
            _baseEnergyPlacedPlaytimeStamp = 0.0f;
        }

        #endregion private methods

        #region serialization
        public void Deserialize(System.Collections.Generic.Dictionary<string, object> serializeDictionary) {
        }

        public void Serialize(System.Collections.Generic.Dictionary<string, object> serializeDictionary) {
        }

        #endregion serialization

        #region debug methods
        public void PrintItemDataInformation() {
        }
        #endregion debug methods

        #endregion methods
    }
}
