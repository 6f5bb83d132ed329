using System;
using UnityEngine;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Asks whether to learn the picked card's trick; the price shown is in coins for a basic trick
	/// and in diamonds for an advanced one. Both answers close it and report through
	/// m_confirmCallback.
	/// </summary>
	public class TrickLearnConfirmPopup : Popup
	{
		[SerializeField] private ButtonCallBack _yesButtonCallback;
		[SerializeField] private ButtonCallBack _noButtonCallback;
		[SerializeField] private GameObject _coinPriceObject;
		[SerializeField] private GameObject _diamondPriceObject;

		public event Action<bool> m_confirmCallback;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_yesButtonCallback.m_OnClick += OnYesButtonPress;
			_noButtonCallback.m_OnClick += OnNoButtonPress;
		}

		/// <summary>
		/// setting[0] is the card's ETrickRank.
		/// </summary>
		public override void Setting(params object[] setting)
		{
			ETrickRank rank = (ETrickRank)setting[0];
			_coinPriceObject.SetActive(rank == ETrickRank.BASIC);
			_diamondPriceObject.SetActive(rank == ETrickRank.ADVANCE);
		}

		public void OnNoButtonPress()
		{
			Answer(false);
		}

		private void OnYesButtonPress()
		{
			Answer(true);
		}

		private void Answer(bool confirm)
		{
			Hide();
			if (m_confirmCallback != null)
			{
				m_confirmCallback(confirm);
			}
		}
	}
}
