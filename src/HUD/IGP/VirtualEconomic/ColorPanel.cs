/*
 * Initialize builds one palette button per colour of the virtual economy, hooks every tab's
 * buy/use button and the purchase event, and draws the tabs. Update redraws the tabs when the
 * outfit panel's part or the element worn on it changes. A picked colour is kept with its mask
 * until the next redraw. A usable pick, a later use click and a completed purchase of that colour
 * go out through me_onColorSelect, which CustomizationHUDData applies to the edited look.
 */
using System;
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.HUD.IGP.VirtualEconomic.Tab;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	/// <summary>
	/// Colours of the part chosen in the outfit panel: one tab per colour mask the part has, and a
	/// palette of every colour. A colour the player may use goes on the current mask at once; a
	/// locked one shows the tab's buy button, which asks to buy it (or offers the shop when the
	/// money is short) and puts it on once bought.
	/// </summary>
	public class ColorPanel : MonoBehaviour
	{
		/// <summary>
		/// The three masks a part may have, each with its own tab.
		/// </summary>
		private static readonly EColorMask[] COLOR_MASKS = { EColorMask.RED, EColorMask.GREEN, EColorMask.BLUE };

		[SerializeField] private ColorTabManager _colorTabManager;
		[SerializeField] private OutfitPanel _outfitPanel;
		[SerializeField] private ModelPanel _modelPanel;
		[SerializeField] private UIGrid _paletteGrid;
		[SerializeField] private UISprite _colorButtonPrefab;
		[SerializeField] private PopupManager _popupManager;

		public event Action<EPart, EColorMask, VirtualGoodColor> me_onColorSelect;

		private CustomizationHUDData _customizationHUDData;
		private VirtualEconomicManager _virtualEconomicManager;
		/// <summary>
		/// What the tabs were last drawn for; Update compares against this part and element to spot
		/// a change.
		/// </summary>
		private EPart _shownPart;
		private string _shownElement;
		/// <summary>
		/// Null until a palette colour is picked; cleared on every redraw, so an old pick is
		/// neither bought nor applied after the part changes.
		/// </summary>
		private VirtualGoodColor _pickedColor;
		private EColorMask _pickedMask;

		public void Initialize(CustomizationHUDData customizationHUDData, VirtualEconomicManager virtualEconomicManager)
		{
			_customizationHUDData = customizationHUDData;
			_virtualEconomicManager = virtualEconomicManager;
			foreach (VirtualGoodColor color in virtualEconomicManager.m_customizeVirtualGoodColor)
			{
				// Copied into a local so each button's lambda captures its own colour rather than
				// the loop variable.
				VirtualGoodColor paletteColor = color;
				UISprite colorButton = Instantiate(_colorButtonPrefab) as UISprite;
				colorButton.cachedTransform.parent = _paletteGrid.transform;
				colorButton.cachedTransform.localPosition = Vector3.zero;
				colorButton.cachedTransform.localScale = Vector3.one;
				colorButton.color = color.m_color;
				colorButton.GetComponent<ButtonCallBack>().m_OnClick += () => OnPickColor(paletteColor);
			}
			_paletteGrid.Reposition();
			foreach (ColorTabButton tab in _colorTabManager.GetComponentsInChildren<ColorTabButton>(true))
			{
				tab.me_OnBuyUseButtonClick = OnBuyUseButtonClick;
			}
			// Removed again in OnDestroy so the manager keeps no handler to a destroyed panel.
			virtualEconomicManager.me_onBuyVirtualGoodByVirtualCurrency += OnBought;
			RefreshTabs();
		}

		private void OnDestroy()
		{
			// Null if Initialize never ran, in which case nothing was subscribed.
			if (_virtualEconomicManager != null)
			{
				_virtualEconomicManager.me_onBuyVirtualGoodByVirtualCurrency -= OnBought;
			}
		}

		/// <summary>
		/// The tabs follow the chosen part and the look worn on it.
		/// </summary>
		private void Update()
		{
			if (_customizationHUDData != null)
			{
				string element;
				_customizationHUDData.m_currentSerializeInfo.TryGetElementKey(_outfitPanel.m_currentPart, out element);
				// Comparing the worn element as well means that choosing another look for the same
				// part also redraws the tabs with that element's colours.
				if (_outfitPanel.m_currentPart != _shownPart || element != _shownElement)
				{
					RefreshTabs();
				}
			}
		}

		private void RefreshTabs()
		{
			CustomSerializeInfo info = _customizationHUDData.m_currentSerializeInfo;
			_shownPart = _outfitPanel.m_currentPart;
			info.TryGetElementKey(_shownPart, out _shownElement);
			_pickedColor = null;
			foreach (EColorMask mask in COLOR_MASKS)
			{
				// NONE means no part is chosen, so every tab is disabled; the buy/use button is
				// hidden on all tabs because the pick was just cleared.
				bool hasMask = _shownPart != EPart.NONE && _modelPanel.m_currentBaseCustomization.HasMask(_shownPart, mask);
				_colorTabManager.EnableColorTab(mask, hasMask);
				_colorTabManager.ShowUseBuyButton(mask, false);
				Color32 color;
				// A tab keeps its previous colour when the look stores none for that mask.
				if (hasMask && info.TryGetColor(_shownPart, mask, out color))
				{
					_colorTabManager.SetColorTab(mask, color);
				}
			}
		}

		private void OnPickColor(VirtualGoodColor color)
		{
			EColorMask mask = _colorTabManager.m_currentColorMask;
			// With no part or no tab selected the pick is ignored and nothing changes.
			if (_shownPart == EPart.NONE || mask == EColorMask.NONE)
			{
				return;
			}
			_pickedColor = color;
			_pickedMask = mask;
			_colorTabManager.SetColorTab(mask, color.m_color);
			// A locked colour shows the tab's buy/use button in its locked state; a usable one
			// hides the button and goes on at once.
			_colorTabManager.LockUseBuyButtonTab(mask, !color.m_canUsed);
			_colorTabManager.ShowUseBuyButton(mask, !color.m_canUsed);
			if (color.m_canUsed)
			{
				SelectPickedColor();
			}
		}

		private void OnBuyUseButtonClick()
		{
			if (_pickedColor == null)
			{
				return;
			}
			// The code is only acted on for a locked colour. CAN_BUY_WITH_VIRTUAL_CURRENCY opens
			// the buy confirmation for this mask and colour, the three shortage codes open the
			// shop offer, and any other code does nothing.
			EBuyVirtualGoodErrorCode errorCode = _virtualEconomicManager.CanBuyVirtualGood(_pickedColor.m_id);
			if (_pickedColor.m_canUsed)
			{
				SelectPickedColor();
			}
			else if (errorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY)
			{
				_popupManager.ShowPopup(typeof(VirtualEconomicConfirmBuyColorPopup), _pickedMask, _pickedColor);
			}
			else if (errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN || errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN
				|| errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN)
			{
				_popupManager.ShowPopup(typeof(VirtualEconomicGoToIAPPopup), errorCode);
			}
		}

		private void OnBought(string goodID)
		{
			// Only a purchase of the colour still picked is applied; buying another good, or
			// buying after a redraw cleared the pick, leaves the panel unchanged.
			if (_pickedColor != null && _pickedColor.m_id == goodID)
			{
				_colorTabManager.LockUseBuyButtonTab(_pickedMask, false);
				_colorTabManager.ShowUseBuyButton(_pickedMask, false);
				SelectPickedColor();
			}
		}

		private void SelectPickedColor()
		{
			if (me_onColorSelect != null)
			{
				me_onColorSelect(_shownPart, _pickedMask, _pickedColor);
			}
		}
	}
}
