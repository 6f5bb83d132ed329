/*
 * Popup announcing a booster reward with its icon and description, and closing itself after a
 * given duration. Setting stores the duration and clears _finishShowing. The countdown in Update
 * runs only after the opening scale tween has finished, so the visible time does not include the
 * scale-in animation. Show plays the new-item UI sound when the audio manager object is found.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Audios;
using Fenrivel.Brooster;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class GetBroosterRewardPopup : Popup
	{
		[SerializeField]
		UISprite _icon;
		[SerializeField]
		UILabel _itemDesc;

		private float _duration;
		private bool _finishShowing;

		protected override void OnInitialize ()
		{
			base.OnInitialize ();
		}

		/// <summary>
		/// A duration of zero or less never counts down, so the popup stays open until it is hidden
		/// elsewhere.
		/// </summary>
		public void Setting (BroosterInfo broosterInfo, string broosterDesc, float duration)
		{
			_duration = duration;
			_itemDesc.text = broosterDesc;
			_icon.spriteName = broosterInfo.m_iconSpriteName;
			_finishShowing = false;
		}

		protected override void OnTweenScalePopupFinish (UITweener tweener)
		{
			base.OnTweenScalePopupFinish (tweener);
			// m_show tells whether the finished tween opened or closed the popup; closing stops
			// the countdown.
			if (m_show)
			{
				_finishShowing = true;
			}
			else
			{
				_finishShowing = false;
			}
		}

		public override void Show ()
		{
			Debug.Log("GetBroosterRewardPopup:1");
			base.Show ();
            Debug.Log("GetBroosterRewardPopup:2");
            GameObject uiAudioObj = GameObject.Find("UIAudioManager");
            Debug.Log("GetBroosterRewardPopup:3");
            if (uiAudioObj != null)
            {
                Debug.Log("GetBroosterRewardPopup:4");
                UIAudioManager uiAudioManager = uiAudioObj.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                Debug.Log("GetBroosterRewardPopup:5");
                uiAudioManager.PlayUISound(UIAudioManager.ESoundType.EST_DISPLAY_NEW_ITEM);
                Debug.Log("GetBroosterRewardPopup:6");
            }
		}

		void Update ()
		{
			if (!_finishShowing)
			{
				return;
			}


			if (_duration > 0)
			{
				_duration -= Time.deltaTime;
				// For example, 2 seconds at 60 frames per second takes about 120 frames. Hide
				// fires only once, because _duration then stays at or below zero and the outer
				// check fails.
				if (_duration <= 0)
				{
					Hide ();
				}
			}
		}
	}
}
