using UnityEngine;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Choice of deck in the trick shop: the basic deck's cards cost coins, the advanced deck's
	/// diamonds, each at its price tier. Picking a deck opens the learn panel with that rank and
	/// price.
	/// </summary>
	public class TrickLessonChooserPanel : MonoBehaviour
	{
		[SerializeField] private ButtonCallBack _basicDeckButtonCallback;
		[SerializeField] private ButtonCallBack _advanceDeckButtonCallback;
		[SerializeField] private UILabel _basicPriceLabel;
		[SerializeField] private UILabel _advancePriceLabel;
		[SerializeField] private int _basicNutPriceTier;
		[SerializeField] private int _advanceWrenchPriceTier;
		[SerializeField] private TrickLessonLearnPanel _trickLessonLearnPanel;

		private INewMainMenu _newMainMenu;

		private void Start()
		{
			_basicPriceLabel.text = VirtualEconomicManager.GetNutsPrice(_basicNutPriceTier).ToString();
			_advancePriceLabel.text = VirtualEconomicManager.GetWrenchPrice(_advanceWrenchPriceTier).ToString();
			_basicDeckButtonCallback.m_OnClick += () => OpenDeck(ETrickRank.BASIC, VirtualEconomicManager.GetNutsPrice(_basicNutPriceTier), 0);
			_advanceDeckButtonCallback.m_OnClick += () => OpenDeck(ETrickRank.ADVANCE, 0, VirtualEconomicManager.GetWrenchPrice(_advanceWrenchPriceTier));
		}

		public void SetINewMainMenu(INewMainMenu newMainMenu)
		{
			_newMainMenu = newMainMenu;
			_trickLessonLearnPanel.SetINewMainMenu(newMainMenu);
		}

		public void SetVisible(bool show, GameObject parentObject)
		{
			gameObject.SetActive(show);
		}

		private void OpenDeck(ETrickRank rank, uint coinPrice, uint diamondPrice)
		{
			_trickLessonLearnPanel.SetVisible(true, gameObject, rank, coinPrice, diamondPrice);
			_newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_LEARN_CARD);
		}
	}
}
