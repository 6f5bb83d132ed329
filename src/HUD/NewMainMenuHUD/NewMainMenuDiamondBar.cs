/*
 * Keeps a label equal to the local profile's wrench count and forwards plus-button clicks to
 * whatever handler the owner set in m_onOpenDiamondShop.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Shows the player's diamonds (wrenches); the plus button opens the diamond shop.
	/// </summary>
	public class NewMainMenuDiamondBar : MonoBehaviour
	{
		[SerializeField] private UILabel _countLabel;
		[SerializeField] private ButtonCallBack _plusButton;

		public System.Action m_onOpenDiamondShop;

		private PlayerProfile _playerProfile;

		private void Start()
		{
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			_plusButton.m_OnClick += OnPlusClick;
		}

		/// <summary>
		/// Rewritten every frame, so any change to the count shows without an event; Start has
		/// already fetched the profile.
		/// </summary>
		private void Update()
		{
			_countLabel.text = _playerProfile.m_wrenchCoin.ToString();
		}

		private void OnPlusClick()
		{
			if (m_onOpenDiamondShop != null)
			{
				m_onOpenDiamondShop();
			}
		}
	}
}
