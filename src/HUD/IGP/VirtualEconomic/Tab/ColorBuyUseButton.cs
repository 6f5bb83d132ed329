using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
	/// <summary>
	/// The button on a colour tab: it reads "buy" while the picked colour is locked and "use" once
	/// it may be used; a click calls me_onClick.
	/// </summary>
	public class ColorBuyUseButton : MonoBehaviour
	{
		[SerializeField] private GameObject _buyObject;
		[SerializeField] private GameObject _useObject;

		public Action me_onClick;

		public bool m_show
		{
			set { gameObject.SetActive(value); }
		}

		public void SwitchToBuyButton()
		{
			_buyObject.SetActive(true);
			_useObject.SetActive(false);
		}

		public void SwitchToUseButton()
		{
			_buyObject.SetActive(false);
			_useObject.SetActive(true);
		}

		private void OnClick()
		{
			if (me_onClick != null)
			{
				me_onClick();
			}
		}
	}
}
