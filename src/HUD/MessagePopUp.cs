/*
 * Popup that shows one translated message. Setting takes the message key, an optional auto-hide
 * flag (true by default) and an optional flag that plays the finish-upgrade UI sound. With
 * auto-hide on, the popup hides itself one second after its opening scale tween finishes.
 */
using UnityEngine;
using System.Collections;
using Fenrivel.GameLocalization;
using Fenrivel.Factory;
using Fenrivel;
using Fenrivel.Brooster;
using Fenrivel.Audios;

namespace Fenrivel.HUD
{
	public class MessagePopUp : Popup
	{
		[SerializeField]
		UILabel _messageLabel;
		bool _autoHide;

		protected override void OnInitialize ()
		{
			base.OnInitialize ();
		}

		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			// Runs only after the opening tween (m_show true), so the closing tween does not start
			// another hide.
			if (m_show && _autoHide)
			{
				StartCoroutine(PendingHide());
			}
			base.OnTweenScalePopupFinish(tweener);
		}

		private IEnumerator PendingHide ()
		{
			yield return new WaitForSeconds (1.0f);
			Hide (true);
		}

		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			string message = (string)setting[0];
			_autoHide = true;
			if (setting.Length > 1)
			{
				// The second entry must be a boxed bool, or the cast throws.
				_autoHide = (bool)setting[1];
			}

			if (setting.Length > 2 && (bool)setting[2])
			{
				GameObject uiAudioObj = GameObject.Find("UIAudioManager");
				if (uiAudioObj != null)
				{
					UIAudioManager uiAudioManager = uiAudioObj.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
					if (uiAudioManager)
					{
						uiAudioManager.PlayFinishUpgrade ();
					}
				}
			}

			_messageLabel.text = GameLocalizationManager.GetTranslateText (message);
		}
	}
}
