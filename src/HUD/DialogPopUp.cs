/*
 * A popup whose close button hides it. Start hooks up the button, and OnInitialize adds nothing
 * beyond the base behaviour.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Setting;

namespace Fenrivel.HUD
{
	public class DialogPopUp : Popup
	{
		[SerializeField]
		private ButtonCallBack _closePopUpButtonCallBack;

		// Use this for initialization
		protected override void Start ()
		{
			_closePopUpButtonCallBack.m_OnClick += OnCloseButtonClick;
		}
		
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
		}

		private void OnCloseButtonClick()
		{
			Hide();
		}


	}
}
