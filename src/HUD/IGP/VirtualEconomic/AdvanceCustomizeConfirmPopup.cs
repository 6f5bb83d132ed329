/*
 * The three buttons are wired once in OnInitialize to Answer. Answer reads the action fields at
 * click time, so Set can change the actions and texts before each showing. Answer hides the popup
 * before running the action, so an action that opens another popup runs with this one already
 * hidden.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	/// <summary>
	/// Confirmation popup with two actions and a cancel button: each button closes it, and the two
	/// action buttons then run their action.
	/// </summary>
	public class AdvanceCustomizeConfirmPopup : Popup
	{
		[SerializeField] private ButtonCallBack _firstButtonCallback;
		[SerializeField] private ButtonCallBack _secondButtonCallback;
		[SerializeField] private ButtonCallBack _cancelButtonCallback;
		[SerializeField] private UILabel _firstButtonLabel;
		[SerializeField] private UILabel _secondButtonLabel;
		[SerializeField] private UILabel _bodyMessage;
		[SerializeField] private UILabel _headerMessage;

		private Action _firstAction;
		private Action _secondAction;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_firstButtonCallback.m_OnClick += () => Answer(_firstAction);
			_secondButtonCallback.m_OnClick += () => Answer(_secondAction);
			// Cancel passes null, so it only hides the popup.
			_cancelButtonCallback.m_OnClick += () => Answer(null);
		}

		public void Set(Action firstAction, Action secondAction, string firstButtonMessage, string secondButtonMessage, string bodyMessage, string headerMessage)
		{
			_firstAction = firstAction;
			_secondAction = secondAction;
			_firstButtonLabel.text = firstButtonMessage;
			_secondButtonLabel.text = secondButtonMessage;
			_bodyMessage.text = bodyMessage;
			_headerMessage.text = headerMessage;
		}

		private void Answer(Action action)
		{
			Hide();
			if (action != null)
			{
				action();
			}
		}
	}
}
