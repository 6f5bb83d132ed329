/*
 * Gives static, lazily filled access to scene objects found by tag: the player and its transform,
 * the game manager's information, difficulty info, tutorial manager and level constructor, the
 * main camera, HUD anchors and widgets, and the popup manager. A getter searches only while its
 * cached field is null and stores what it finds. A missing object therefore returns null and is
 * searched for again on the next call. ClearAllObjects resets the fields it lists, so the next
 * calls look the objects up again.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.HUD;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.Factory
{
	using Camera = UnityEngine.Camera;
	public class GameSceneFactory
	{
		/// <summary>
		/// Cached lookups; null means not yet found, so the next getter call searches again.
		/// </summary>
		private static Player			        _player=null;
		private static Transform		        _playerTransform = null;
		private static IGameInformation	        _igameInformation = null;
		private static Camera			        _playerCamera = null;
		private static ILevelInfo		        _levelInfo = null;
        private static Transform                _hudAnchorCenterTransform = null;
        private static Transform                _hudAnchorBottomCenterTransform = null;
        private static Transform                _hudAnchorRightTransform = null;
        private static TutorialManager          _tutorialManager = null;

        private static ThumbstickHUD            _thumbstickHUD = null;
        private static JumpAndDuckButtons       _jumpAndDuckButtons = null;

        private static PopupManager             _popupManager = null;
        			

		/// <summary>
		/// Every member is static, so an instance carries no state.
		/// </summary>
		public GameSceneFactory()
		{
		}

		public static Player GetPlayer()
		{
			if(_player==null)
			{
				GameObject goPlayer = GameObject.FindGameObjectWithTag("Player");
				if(goPlayer!=null)
				{
					// The Player component is cached, not the tagged GameObject.
					_player = goPlayer.GetComponent(typeof(Player)) as Player;
				}
			}
			return _player;
		}
		
		public static Transform GetPlayerTransform()
		{
			// Cached apart from _player, so this runs its own tag search even after GetPlayer has
			// found the player.
			if(_playerTransform==null)
			{
				GameObject goPlayer = GameObject.FindGameObjectWithTag("Player");
				if(goPlayer!=null)
				{
					_playerTransform = goPlayer.transform;
				}
			}			
			return _playerTransform;
		}
		
		public static IGameInformation GetGameInfo()
		{
			if(_igameInformation==null)
			{
				GameObject goGameManager = GameObject.FindGameObjectWithTag("GameManager");
				if(goGameManager!=null)
				{
					// The GameManager component is read through IGameInformation; the as cast
					// gives null when the component is absent.
					_igameInformation = goGameManager.GetComponent( typeof(GameManager) ) as IGameInformation;
				}
			}
			return _igameInformation;
		}

        public static TutorialManager GetTutorialManager()
        {
            if (_tutorialManager == null)
            {
                // Taken from the game information rather than a tag search, so it stays null until
                // the GameManager can be found.
                IGameInformation gameInfo = GetGameInfo();
                if (gameInfo != null)
                {
                    _tutorialManager = gameInfo.m_tutorialManager;
                }
            }
            return _tutorialManager;
        }
		
		public static IGameDifficultyInfo GetGameDifficultyInfo()
		{
			// Shares the _igameInformation cache with GetGameInfo, so either call fills it for the
			// other.
			if(_igameInformation==null)
			{
				GameObject goGameManager = GameObject.FindGameObjectWithTag("GameManager");
				if(goGameManager!=null)
				{
					_igameInformation = goGameManager.GetComponent( typeof(GameManager) ) as IGameInformation;
				}
			}
			return _igameInformation.m_difficultyInfo;
		}

		public static Camera GetPlayerCamera()
		{
			if(_playerCamera==null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("PlayerMainCamera");
				if(go != null)
				{
					_playerCamera = go.GetComponent<Camera>();
				}
			}
			return _playerCamera;
		}

		public static ILevelInfo GetLevelInfo()
		{
			if(_levelInfo==null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("GameManager");
				if(go!=null)
				{
					GameManager manager = go.GetComponent( typeof(GameManager) ) as GameManager;
					if(manager!=null)
					{
						// The level info is the GameManager's level constructor, cached apart from
						// _igameInformation.
						_levelInfo = manager.m_levelConstructor;
					}
				}
			}
			return _levelInfo;		
		}

        public static Transform GetHUDBottomCenterTransform()
        {
            if (_hudAnchorBottomCenterTransform == null)
            {
                // The HUD anchor getters each follow this pattern with their own tag and cache
                // field, caching the transform.
                GameObject go = GameObject.FindGameObjectWithTag("UIAnchorBottomCenter");
                if (go != null)
                {
                    _hudAnchorBottomCenterTransform = go.transform;
                }
            }
            return _hudAnchorBottomCenterTransform;
        }

        public static Transform GetHUDCenterTransform()
        {
            if (_hudAnchorCenterTransform == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("UIAnchorCenter");
                if (go != null)
                {
                    _hudAnchorCenterTransform = go.transform;
                }
            }
            return _hudAnchorCenterTransform;
        }

        public static Transform GetHUDRightTransform()
        {
            if (_hudAnchorRightTransform == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("UIAnchorRight");
                if (go != null)
                {
                    _hudAnchorRightTransform = go.transform;
                }
            }
            return _hudAnchorRightTransform;
        }

        public static ThumbstickHUD GetThumbstickHUD()
        {
            if (_thumbstickHUD == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("ThumbstickHUD");
                if (go != null)
                {
                    // Widget getters cache the component; the result is null when the tagged
                    // object lacks it.
                    _thumbstickHUD = go.GetComponent(typeof(ThumbstickHUD)) as ThumbstickHUD;
                }
            }
            return _thumbstickHUD;
        }

        public static JumpAndDuckButtons GetJumpAndDuckButtons()
        {
            if(_jumpAndDuckButtons == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("JumpAndDuckButtons");
                if(go != null)
                {
                    _jumpAndDuckButtons = go.GetComponent(typeof(JumpAndDuckButtons)) as JumpAndDuckButtons;
                }
            }
            return _jumpAndDuckButtons;
        }
        				
		public static PopupManager GetScenePopupManager()
		{
			if(_popupManager==null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("PopupManager");
				if(go != null)
				{
					_popupManager = go.GetComponent(typeof(PopupManager)) as PopupManager;
				}
			}
			return _popupManager;		
		}
		
        public static void ClearAllObjects()
		{
			// Clears the listed caches, so each matching getter runs its tag search again on its
			// next call.
			_popupManager = null;
			_player=null;
			_playerTransform = null;
			_igameInformation = null;
			_playerCamera = null;
			_levelInfo = null;
            _hudAnchorCenterTransform = null;
            _hudAnchorRightTransform = null;
            _tutorialManager = null;

            _thumbstickHUD = null;
            _jumpAndDuckButtons = null;
		}
		
	}
}
