/*
 * Chooses and attaches the player's input component at startup. Awake caches the Player on the
 * same GameObject. Start picks HUD or tilting input on Android, iPhone or WP8 from the input
 * setting, and PC input on every other platform. The chosen component is added to the player's
 * GameObject and given this manager so it can read the serialized HUD references. Tilting and PC
 * input destroy the on-screen input HUD object, while HUD input keeps it.
 */
using UnityEngine;

using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.PlayerInput
{
	public class PlayerInputManager : MonoBehaviour
	{
		[SerializeField]
		private GameManager _gameManager;
		
		[SerializeField]
		private HUDManager _hudManager;
		
		[SerializeField]
		private JumpAndDuckButtons _jumpAndDuckButtons;
		
		[SerializeField]
		private ThumbstickHUD _thumbstickHUD;
		
		[SerializeField]
		private GameObject _inputHUDGo;

		private Player _player;
		
		public GameManager m_gameManager
		{
			get{ return _gameManager; }
		}

		public HUDManager m_hudManager
		{
			get { return _hudManager; }
		}
		
		public JumpAndDuckButtons m_jumpAndDuckButtons
		{
			get { return _jumpAndDuckButtons; }
		}
		
		public ThumbstickHUD m_thumbstickHUD
		{
			get { return _thumbstickHUD; }
		}
		
		public GameObject m_inputHUDGo
		{
			get { return _inputHUDGo; }
		}
		
		public Player m_player
		{
			get { return _player; }
		}
		
		void Awake()
		{
			// Awake runs before Start, so _player is set before any of the Create methods below
			// use it.
			_player = gameObject.GetComponent(typeof(Player)) as Player;
		}
		
		private void CreatePhoneHUDInput()
		{
			var playerGO = _player.gameObject;
            // Initialize is called right after AddComponent, which lets the new component have its
            // references before its own Start runs.
            var playerPhoneHUDInput = playerGO.AddComponent(typeof(PlayerPhoneHUDInput)) as PlayerPhoneHUDInput;
            playerPhoneHUDInput.Initialize(this);
		}
		
		private void CreatePhoneTiltingInput()
		{
			var playerGO = _player.gameObject;
			
			// The on-screen controls are not used in tilting mode. After this, m_inputHUDGo refers
			// to a destroyed object.
			GameObject.Destroy(_inputHUDGo);			
            var playerPhoneInput = playerGO.AddComponent(typeof(PlayerPhoneInput)) as PlayerPhoneInput;
            playerPhoneInput.Initialize(this);
		}
		
		private void CreatePCInput()
		{
			var playerGO = _player.gameObject;
			
			// PC input drives the HUD through the mouse instead, so the on-screen controls are
			// removed.
			GameObject.Destroy(_inputHUDGo);
            var playerPCInput = playerGO.AddComponent(typeof(PlayerPCInput)) as PlayerPCInput;
            playerPCInput.Initialize(this);
		}
		
		private bool IsOnPhonePlatform()
		{
			// Only these three runtimes count as phones; every other platform gets PC input.
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player;
		}
		
		/// <summary>
		/// On a phone with an input type other than HUD or TILTING, no input component is
		/// added.
		/// </summary>
		void Start()
		{
			if (IsOnPhonePlatform())
			{
				var inputSetting = ApplicationFactory.GetInputSetting();
				if (inputSetting.m_inputType == EInputType.HUD)
				{
					CreatePhoneHUDInput();
				}
				else if (inputSetting.m_inputType == EInputType.TILTING)
				{
					CreatePhoneTiltingInput();
				}
			}
			else
			{
				CreatePCInput();
			}
		}
	}
}
