using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Face-up cards of the tricks that may go into a slot: unlocked tricks the player owns or that
	/// are free, less those already in a slot. Picking one puts it in the slot being changed
	/// (slot 0 unless a slot was chosen), saves the profile and goes back to the trick shop, whose slot
	/// panel then shows it.
	/// </summary>
	public class TrickInventoryPanel : MonoBehaviour
	{
		[SerializeField] private TrickCard _trickCardPrefab;
		[SerializeField] private UIGrid _grid;
		[SerializeField] private TrickSlotPanel _trickSlotPanel;

		private List<TrickCard> _cards = new List<TrickCard>();
		private INewMainMenu _newMainMenu;
		private int _slot;

		/// <summary>
		/// Also hands the menu on to the slot panel, which passes it back here once.
		/// </summary>
		public void SetNewMainMenu(INewMainMenu newMainMenu)
		{
			if (_newMainMenu != newMainMenu)
			{
				_newMainMenu = newMainMenu;
				_trickSlotPanel.SetINewMainMenu(newMainMenu);
			}
		}

		public void SetSelectedTrick(int slot, ETrick otherSlotTrick)
		{
			_slot = slot;
		}

		private void OnEnable()
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			List<GesturePattern> patterns;
			ApplicationFactory.GetTrickDataManager().GetUnlockedTricks(out patterns);
			foreach (GesturePattern pattern in patterns)
			{
				if ((profile.OwnThisTrick(pattern.m_trick) || pattern.m_trickRank == ETrickRank.FREE) && !profile.IsInSlot(pattern.m_trick))
				{
					TrickCard card = Instantiate(_trickCardPrefab) as TrickCard;
					Transform cardTransform = card.transform;
					cardTransform.parent = _grid.transform;
					cardTransform.localPosition = Vector3.zero;
					cardTransform.localScale = Vector3.one;
					card.gameObject.SetActive(true);
					card.SetGesturePattern(pattern);
					card.RevealCard();
					card.m_onSelectCardCallback += OnSelectTrick;
					_cards.Add(card);
				}
			}
			_grid.Reposition();
		}

		private void OnDisable()
		{
			for (int i = 0; i < _cards.Count; ++i)
			{
				_cards[i].transform.parent = null;
				Destroy(_cards[i].gameObject);
			}
			_cards.Clear();
		}

		private void OnSelectTrick(ETrick trick)
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			profile.SetTrickAtSlot(_slot, trick);
			profile.SaveProfile();
			_slot = 0;
			_newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP);
			// The slot panel fills its cards in OnEnable and stays on through the inventory, so it is
			// turned off and on again to show the new trick.
			_trickSlotPanel.gameObject.SetActive(false);
			_trickSlotPanel.gameObject.SetActive(true);
		}
	}
}
