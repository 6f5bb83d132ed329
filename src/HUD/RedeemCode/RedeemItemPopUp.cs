/*
 * Popup announcing a redeemed item. Setting expects the item name at index 0 and the icon's sprite
 * name at index 1; OK hides it.
 */
using UnityEngine;

namespace Fenrivel.HUD.RedeemCode
{
	public class RedeemItemPopUp : Popup 
	{
		[SerializeField]
		private UISprite _itemIcon;
		[SerializeField]
		private UILabel _itemName;

		[SerializeField]
		private ButtonCallBack _okButtonCallback;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Hooked in OnInitialize, which runs once, so the handler is added only once.
			_okButtonCallback.m_OnClick += OnButtonClick;
		}

		public override void Setting(params object[] setting)
		{
			string itemName = setting[0] as string;
			string iconName = setting[1] as string;

			_itemIcon.spriteName = iconName;
			_itemName.text = itemName;
			// Resizes the icon to the new sprite's native pixel size.
			_itemIcon.MakePixelPerfect();
		}

		void OnButtonClick()
		{
			Hide();
		}
	}
}
