/*
 * Describes one level block: its category, its type, its begin and end connection types, a cached
 * transform and fading component, and optional quality-tier child objects. Awake caches these
 * references, and Start hides every ItemBase child. Setting m_activated later shows or hides those
 * items again. ResetBlock clears trigger state and removes obstacles spawned by the placement
 * manager, so the block can be used again. Static helpers turn connection types and category names
 * to and from strings, and sort block types for item placement, line of sight and turns.
 */
using UnityEngine;
using System;

using Fenrivel.Events.Trigger;


namespace Fenrivel.Level
{
    /// <summary>
    /// Block Component with infos
    /// </summary>
    public class BlockInfo : MonoBehaviour
    {
		/// <summary>
		/// Values after FOREST_FLAT count up from 0 without explicit numbers, so
		/// GRASS_FIELD_ELEPHANT is 1 and VOLCANO is 13. Unity stores enum fields by number, so
		/// inserting a member shifts the meaning of values already saved on blocks.
		/// </summary>
		public enum EBlockCategory
		{
			INVALID = -1,
			FOREST_FLAT = 0,
			GRASS_FIELD_ELEPHANT,
			FOREST_UPHILL,
			FOREST_DOWNHILL,
			CRATER,
			CAVE,
			CASTLE,
			CLIFF,
			TUTORIAL,
			STARTUP,
			CASTLE_INDOOR,
			USED_FOR_REVIVE,
			MOUNTAIN_TOP,
			VOLCANO,
		}
        /// <summary>
        /// Implicit numbering gives FLAT 0 through NARROW_PATH 8, with END_TYPE 9.
        /// </summary>
        public enum EBlockType
        {
            INVALID = -1,
            FLAT = 0,
            HILL_UP,
            JUNCTION,   // LEFT -> RIGHT / Center Placement
            TURN_LEFT,  // Left Turn Type
            TRICK,
            TURN_RIGHT, // Right Turn Type
            MINI_TURN,  // Left or Right
            HILL_DOWN,
            NARROW_PATH,  // Left or Right
            END_TYPE
        }

        /// <summary>
        /// Numbered from FOREST_FLAT = 0, so VOLCANO is 12. BlockGroup matches blocks by testing
        /// these values for equality, so both ends of a join must use the same member.
        /// </summary>
        public enum EConnectionType
        {
            FOREST_FLAT = 0,
            HILL_UP,
            SPACE_GAP,
            GRASS_FLAT,

            HILL_DOWN,
            CAVE_FLAT,
			PATH_CENTER,
            PATH_LEFT,
            PATH_RIGHT,

			CASTLE_FLAT,
			CASTLE_INDOOR_FLAT,

            MOUTAIN_TOP_FLAT,
			VOLCANO,
        }

        /////////////////////////////////////////////////////////////////
        // Const
        /////////////////////////////////////////////////////////////////
        public const string START_POSITION_OBJECT_NAME = "BeginPosition";
        public const string END_POSITION_OBJECT_NAME = "EndPosition";
        public const string SPLINE_POINT_OBJECT_NAME = "Point";
        public const string SPLINE_SAFE_POINT_OBJECT_NAME = "SafeLoc";
        public const string SPLINE_COIN_OBJECT_NAME = "Coin";
        public const string SPLINE_ITEM_OBJECT_NAME = "Item";
        public const string SPLINE_OBSTACLE_OBJECT_NAME = "Obstacle";
        public const string SPLINE_TUTOR_ENERGY_CAN_NAME = "TutorEnergyCan";
		public const string AIR_BOARD_OBJECT_NAME = "AirBoard";
		public const string BILL_BOARD_OBJECT_NAME = "BillBoard";

        /////////////////////////////////////////////////////////////////
        // Members
        /////////////////////////////////////////////////////////////////
		public BlockFading m_blockFading { get; private set; }
		public EBlockCategory m_blockCategory;
        public EDifficultyScore m_difficulty    = EDifficultyScore.EASY;
        public EBlockType m_blockType           = EBlockType.INVALID;
        public EConnectionType m_begin          = EConnectionType.FOREST_FLAT;
        public EConnectionType m_end            = EConnectionType.FOREST_FLAT;
        /// <summary>
        /// Set once in Awake, so other code reads the cached reference instead of the transform
        /// property.
        /// </summary>
        public Transform m_cachTransform { get; private set; }

		/// <summary>
		/// Optional children looked up in Awake. Each stays null when the block has no such child,
		/// and EnablePerformanceObject then leaves it alone.
		/// </summary>
		private Transform _highPerformanceTransform = null;
		private Transform _mediumPerformanceTransform = null;

        /// <summary>
        /// Backing field for m_activated. It starts false and Awake sets it false again, which
        /// matches Start hiding all items, so the first assignment of true passes the change check
        /// and shows them.
        /// </summary>
        private bool _activated = false;

        /////////////////////////////////////////////////////////////////
        // Functions
        /////////////////////////////////////////////////////////////////
        private void Awake()
		{
			m_cachTransform = transform;

			m_blockFading = GetComponent(typeof(BlockFading)) as BlockFading;

			this._activated = false;

            // Only direct children named exactly "hp_object" and "mp_object" are found. Deeper or
            // renamed objects leave the fields null.
            _highPerformanceTransform = m_cachTransform.FindChild("hp_object");
            _mediumPerformanceTransform = m_cachTransform.FindChild("mp_object");
        }

        /// <summary>
        /// Runs after Awake and before the first frame, so items stay hidden until m_activated is
        /// set to true.
        /// </summary>
        private void Start()
        {
            DeactivateAllGameAgents();
        }

        public void AdjustGameObjectPoints()
        {
            // Searches the block and all its descendants, including the block's own object. No
            // includeInactive flag is passed, so only active SplinePoint and ObstacleMarkPos
            // components are adjusted. The second search reuses the same array variable.
            Component[] splineChildArray = GetComponentsInChildren(typeof(SplinePoint));
            foreach (SplinePoint child in splineChildArray)
            {
                child.AdjustPosition();
            }

            splineChildArray = GetComponentsInChildren(typeof(ObstacleMarkPos));
            foreach (ObstacleMarkPos child in splineChildArray)
            {
                child.AdjustPosition();
            }
        }

        public void ResetBlock()
        {
            // TriggerEventBehaviour의 이벤트 리셋
            Component[] triggerEvent = gameObject.GetComponentsInChildren(typeof(TriggerEventBehaviour));
            for (int i = 0; i < triggerEvent.Length; i++)
            {
                TriggerEventBehaviour eventBehaviour = triggerEvent[i] as TriggerEventBehaviour;

                if (eventBehaviour != null)
                {
                    eventBehaviour.Reset();
                }
            }

            // ObstacleInfo가 Reset되어야 하면, 삭제한다.
            Component[] obstacleList = gameObject.GetComponentsInChildren(typeof(ObstacleInfo));
            for (int i = 0; i < obstacleList.Length; i++)
            {
                ObstacleInfo obstacleInfo = obstacleList[i] as ObstacleInfo;

                // Only obstacles flagged as spawned by the placement manager are destroyed.
                // Obstacles built into the block itself stay in place.
                if (obstacleInfo != null && obstacleInfo.m_spawnedByObstaclePlacementManager)
                {
                    // Destroy takes effect at the end of the frame. Unparenting first removes the
                    // obstacle from this block's hierarchy at once, so child searches on the block
                    // later in the same frame no longer find it.
                    obstacleInfo.gameObject.transform.parent = null;
                    Destroy(obstacleInfo.gameObject);
                }
            }
        }

        /// <summary>
        /// Relies on the ordering of EGraphicLevel. hp_object is active only when the level
        /// compares at or above HIGH, and mp_object at or above MEDIUM. A level below MEDIUM hides
        /// both.
        /// </summary>
        public void EnablePerformanceObject(Fenrivel.Setting.EGraphicLevel graphicsLevel)
        {
            if (_highPerformanceTransform != null)
            {
                _highPerformanceTransform.gameObject.SetActive(graphicsLevel >= Fenrivel.Setting.EGraphicLevel.HIGH);
            }

            if (_mediumPerformanceTransform != null)
            {
                _mediumPerformanceTransform.gameObject.SetActive(graphicsLevel >= Fenrivel.Setting.EGraphicLevel.MEDIUM);
            }
        }

        public override string ToString()
        {
            // For Debuggin
            return string.Format("Start={0} End={1}", GetStringFromType(this.m_begin), GetStringFromType(this.m_end));
        }

		/// <summary>
		/// Types without a case, such as PATH_LEFT or VOLCANO, fall through and return the initial
		/// empty string. FOREST_FLAT prints as "FLAT" rather than its member name.
		/// </summary>
		public static string GetStringFromType(EConnectionType type)
		{
			string result = string.Empty;

			switch (type)
			{
				case EConnectionType.FOREST_FLAT:
					result = "FLAT";
					break;
				case EConnectionType.HILL_UP:
					result = "HILL_UP";
					break;
				case EConnectionType.SPACE_GAP:
					result = "SPACE_GAP";
					break;
				case EConnectionType.HILL_DOWN:
					result = "HILL_DOWN";
					break;
				case EConnectionType.CAVE_FLAT:
					result = "CAVE_FLAT";
					break;

				case EConnectionType.CASTLE_INDOOR_FLAT:
					result = "CASTLE_INDOOR_FLAT";
					break;

				case EConnectionType.GRASS_FLAT:
					result = "GRASS_FLAT";
					break;

			}

			return result;
		}

        /// <summary>
        /// Trims surrounding whitespace, then matches exact, case-sensitive names. So " Cave "
        /// gives CAVE, but "cave" gives INVALID. Any other name, including categories with no case
        /// such as CRATER or TUTORIAL, returns INVALID, and a null argument throws at Trim.
        /// </summary>
        public static BlockInfo.EBlockCategory GetCatetoryTypeFromString(string data)
        {
            BlockInfo.EBlockCategory category = BlockInfo.EBlockCategory.INVALID;

            switch (data.Trim())
            {
                case "Forest_Flat":
                    category = BlockInfo.EBlockCategory.FOREST_FLAT;
                    break;
                case "Forest_UpHill":
                    category = BlockInfo.EBlockCategory.FOREST_UPHILL;
                    break;
                case "Forest_DownHill":
                    category = BlockInfo.EBlockCategory.FOREST_DOWNHILL;
                    break;
                case "Grass_Field":
                    category = BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT;
                    break;
                case "Castle":
                    category = BlockInfo.EBlockCategory.CASTLE;
                    break;
                case "Cave":
                    category = BlockInfo.EBlockCategory.CAVE;
                    break;
                case "Castle_Indoor":
                    category = BlockInfo.EBlockCategory.CASTLE_INDOOR;
                    break;
                case "Mountain_Top":
                    category = BlockInfo.EBlockCategory.MOUNTAIN_TOP;
                    break;
                case "Volcano":
                    category = BlockInfo.EBlockCategory.VOLCANO;
                    break;
            }

            return category;
        }

		/// <summary>
		/// True only for FLAT, HILL_DOWN and HILL_UP. Turns, junctions, tricks and narrow paths
		/// return false.
		/// </summary>
		public static bool CanPlaceSpecialItems(BlockInfo.EBlockType blockType)
		{
			return (blockType == BlockInfo.EBlockType.FLAT ||
				blockType == BlockInfo.EBlockType.HILL_DOWN ||
				blockType == BlockInfo.EBlockType.HILL_UP);
		}

		/// <summary>
		/// Covers HILL_UP, JUNCTION, both turn types and MINI_TURN. HILL_DOWN, TRICK and
		/// NARROW_PATH are not included.
		/// </summary>
		public static bool IsBlockedLineOfSightBlock(BlockInfo.EBlockType blockType)
		{
			return (blockType == BlockInfo.EBlockType.HILL_UP ||
				blockType == BlockInfo.EBlockType.JUNCTION ||
				blockType == BlockInfo.EBlockType.TURN_LEFT ||
				blockType == BlockInfo.EBlockType.TURN_RIGHT ||
				blockType == BlockInfo.EBlockType.MINI_TURN);
		}

		/// <summary>
		/// Unlike IsBlockedLineOfSightBlock, this excludes MINI_TURN and HILL_UP.
		/// </summary>
		public static bool IsTurningBlock(BlockInfo.EBlockType blockType)
		{
			return blockType == BlockInfo.EBlockType.JUNCTION ||
				blockType == BlockInfo.EBlockType.TURN_LEFT ||
				blockType == BlockInfo.EBlockType.TURN_RIGHT;
		}


        /////////////////////////////////////////////////////////////////
        // Functions
        /////////////////////////////////////////////////////////////////
        public bool m_activated
        {
            get { return this._activated; }

            set
            {
                // Assigning the current value again does nothing, so repeated sets do not rescan
                // the children.
                if (value != this._activated)
                {
                    this._activated = value;

                    if (this._activated != false)
                    {
                        ActivateAllGameAgents();
                    }
                    else
                    {
                        DeactivateAllGameAgents();
                    }
                }
            }
        }

        private void DeactivateAllGameAgents()
        {
            // No includeInactive flag is passed, so only active items are found. Items that are
            // already inactive are skipped, which leaves the same result.
            Component[] itemList = GetComponentsInChildren(typeof(Items.ItemBase));

            foreach (Component item in itemList)
            {
                item.gameObject.SetActive(false);
            }
        }

        private void ActivateAllGameAgents()
        {
            // includeInactive is true because deactivation left the item objects inactive. Without
            // it, those items would not be found and would stay hidden.
            Component[] itemList = GetComponentsInChildren(typeof(Items.ItemBase), true);

            foreach (Component item in itemList)
            {
                item.gameObject.SetActive(true);
            }
        }

        private void OnDrawGizmos()
        {
		}
	}
}
