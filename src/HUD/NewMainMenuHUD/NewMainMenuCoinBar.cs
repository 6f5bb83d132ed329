using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Shows the player's spendable coins (nuts); the plus button opens the coin shop.
	/// </summary>
	public class NewMainMenuCoinBar : MonoBehaviour
	{
		[SerializeField] private UILabel _countLabel;
		[SerializeField] private ButtonCallBack _plusButton;

		public System.Action m_onOpenCoinShop;

		private PlayerProfile _playerProfile;

		private void Start()
		{
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			_plusButton.m_OnClick += OnPlusClick;
		}

		private void Update()
		{
			_countLabel.text = _playerProfile.m_nutCoin.ToString();
		}

		private void OnPlusClick()
		{
			if (m_onOpenCoinShop != null)
			{
				m_onOpenCoinShop();
			}
		}
	}
}
