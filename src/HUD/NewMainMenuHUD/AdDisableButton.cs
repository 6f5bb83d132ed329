/*
 * On click, starts the in-app purchase of a fixed product ID through the IAP manager obtained from
 * the factory. The click handler is subscribed in Start.
 */
using Fenrivel.Factory;
using Fenrivel.IGP.IAP;
using UnityEngine;
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class AdDisableButton : MonoBehaviour
	{
		[SerializeField]
		private ButtonCallBack _buttonCallback;

		[SerializeField]
		private PopupManager _popupManager;

		private void Start()
		{
			_buttonCallback.m_OnClick += OnAdDisableClick;
		}

		private void OnAdDisableClick()
		{
			IIAPProvider iapManager = ApplicationFactory.GetIAPManager();
			iapManager.StartPurchaseProcess("com.lorroria.xcitemountainbike.removeadvert");
		}
	}
}
