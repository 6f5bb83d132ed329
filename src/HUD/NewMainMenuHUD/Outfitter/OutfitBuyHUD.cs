using System;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	/// <summary>
	/// One set in the outfitter or bike shop: icon, name, bike level and one buy button. The button
	/// buys an unowned set (in diamonds while the set is locked, else in coins), puts on an owned
	/// set, and offers the upgrade of the bike in use until its last level. Clicking the entry
	/// previews the set. Every purchase in the shop refreshes it.
	/// </summary>
	public class OutfitBuyHUD : MonoBehaviour
	{
		[SerializeField] private UITexture _icon;
		[SerializeField] private UILabel _nameLabel;
		[SerializeField] private UILabel _levelLabel;
		[SerializeField] private GameObject _selectHighlight;
		[SerializeField] private OutfitBuyButtonHUD _buyButton;
		[SerializeField] private ButtonCallBack _buyButtonCallback;
		[SerializeField] private ButtonCallBack _frameButtonCallback;

		private VirtualEconomicManager _vem;
		private IModelInfo _modelInfo;
		private Action<VirtualGoodSetInfo> _onBuy;
		private Action<VirtualGoodSetInfo> _onUpgrade;
		private Action<VirtualGoodSetInfo> _onWear;
		private bool _bikeMode;
		private bool _wear;

		public VirtualGoodSetInfo m_virtualGoodSetInfo { get; private set; }

		public bool m_showSelectHighlight
		{
			set { _selectHighlight.SetActive(value); }
		}

		public bool m_wear
		{
			set
			{
				_wear = value;
				UpdateHUD();
			}
		}

		public void Initialize(VirtualEconomicManager vem, OutfitterModelHUD modelInfo, Action<VirtualGoodSetInfo> onBuy, Action<VirtualGoodSetInfo> onFrame,
			Action<VirtualGoodSetInfo> onUpgrade, Action<VirtualGoodSetInfo> onWear)
		{
			_vem = vem;
			_modelInfo = modelInfo;
			_onBuy = onBuy;
			_onUpgrade = onUpgrade;
			_onWear = onWear;
			_buyButton.Initialize(modelInfo);
			_buyButtonCallback.m_OnClick += OnBuyButtonClick;
			_frameButtonCallback.m_OnClick += () => onFrame(m_virtualGoodSetInfo);
			vem.me_onBuyVirtualGoodByVirtualCurrency += OnBuyVirtualGood;
		}

		private void OnDestroy()
		{
			if (_vem != null)
			{
				_vem.me_onBuyVirtualGoodByVirtualCurrency -= OnBuyVirtualGood;
			}
		}

		private void OnBuyVirtualGood(string goodID)
		{
			UpdateHUD();
		}

		public void SetVirtualGoodSetInfo(VirtualGoodSetInfo virtualGoodSetInfo)
		{
			m_virtualGoodSetInfo = virtualGoodSetInfo;
			UpdateHUD();
		}

		public void ChangeToBikeMode()
		{
			_bikeMode = true;
			UpdateHUD();
		}

		public void ChangeToOutfitterMode()
		{
			_bikeMode = false;
			UpdateHUD();
		}

		public void UpdateHUD()
		{
			VirtualGoodSetInfo set = m_virtualGoodSetInfo;
			if (set == null)
			{
				return;
			}
			Texture2D icon;
			set.GetVirtualGoodSetIcon(_modelInfo.m_currentModelType, out icon);
			_icon.mainTexture = icon;
			_nameLabel.text = GameLocalizationManager.GetTranslateText(set.m_setName);

			int level = 0;
			string frameKey = GetFrameKey();
			if (frameKey != null)
			{
				level = ApplicationFactory.GetLocalPlayerProfile().GetBikeLevel(frameKey);
			}
			_levelLabel.gameObject.SetActive(_bikeMode);
			_levelLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), level + 1);

			if (!set.m_canUseWholeSet)
			{
				_buyButton.SetPrice(set.m_lock ? set.m_unownedTotalWrenchPrice.ToString() : set.m_unownedTotalNutPrice.ToString());
				_buyButton.m_outfitBuyButton = set.m_lock ? EOutfitBuyButtonType.BUY_BY_DIAMOND : EOutfitBuyButtonType.BUY_BY_COIN;
			}
			else if (!_wear)
			{
				_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.WEAR;
			}
			else if (_bikeMode && frameKey != null && level < set.m_customizationSetInfo.m_objectUpgradeInfoList.Length - 1)
			{
				_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.UPGRADE;
			}
			else
			{
				_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.OWNED;
			}
		}

		/// <summary>
		/// The id of the set's bike frame, the key of the bike's level; null for an outfit.
		/// </summary>
		private string GetFrameKey()
		{
			VirtualGoodPart frame = m_virtualGoodSetInfo.GetVirtualGoodPart(EPart.BIKE_FRAME);
			return frame != null ? frame.m_id : null;
		}

		private void OnBuyButtonClick()
		{
			EOutfitBuyButtonType type = _buyButton.m_outfitBuyButton;
			if (type == EOutfitBuyButtonType.BUY_BY_COIN || type == EOutfitBuyButtonType.BUY_BY_DIAMOND)
			{
				_onBuy(m_virtualGoodSetInfo);
			}
			else if (type == EOutfitBuyButtonType.WEAR)
			{
				_onWear(m_virtualGoodSetInfo);
			}
			else if (type == EOutfitBuyButtonType.UPGRADE)
			{
				_onUpgrade(m_virtualGoodSetInfo);
			}
		}
	}
}
