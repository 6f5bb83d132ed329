/*
 * Shows a bike's upgrade offer: current and next-level energy and special-skill labels, the coin
 * price and the translated bike name, all filled from the positional array passed to Setting.
 * OnInitialize caches the alpha tweens on both skill labels and wires the upgrade and close
 * buttons. When a level has two or more skills, its label fades through its tween. Each time the
 * next-level tween finishes, OnAlphaTweenFinished moves both labels to the following skill and
 * replays the fade. The upgrade button hides the popup and passes the stored frame key to the
 * callback set with SetUpgradeButtonCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Object = UnityEngine.Object;

namespace Fenrivel.HUD
{
	public class BikeUpgradePopup : Popup
	{
		[SerializeField]
		private UITexture m_bikePicture;
		
		[SerializeField]
		private UILabel _currentLevelEnergyLabel;
		[SerializeField]
		private UILabel _currentLevelSkillLabel;
		private TweenAlpha _currentSpecialLabelAlphaTween;
		
		[SerializeField]
		private UILabel _nextLevelEnergyLabel;
		[SerializeField]
		private UILabel _nextLevelSkillLabel;
		private TweenAlpha _nextSpecialLabelAlphaTween;
		
		/// <summary>
		/// Skill index shared by both labels and advanced only by OnAlphaTweenFinished; Setting
		/// leaves it unchanged.
		/// </summary>
		private int _specialBonusIdx;
		private List<string> _currentSpecialSkillList;
		private List<string> _nextSpecialSkillList;
		
		[SerializeField]
		private ButtonCallBack _upgradeButtonCallBack;
		[SerializeField]
		private ButtonCallBack _closeButtonCallBack;
		
		[SerializeField]
		private UILabel _bikeName;
		[SerializeField]
		private UILabel _coinPrice;

		private string _bikeFrameKey;
		private System.Action<string> _upgradeCallback;

		protected override void OnInitialize ()
		{
			base.OnInitialize ();

			// Both skill labels are expected to carry a TweenAlpha. Only the next-level tween's
			// onFinished drives the cycling, so the current-level label changes in step with it.
			_currentSpecialLabelAlphaTween = _currentLevelSkillLabel.gameObject.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			_nextSpecialLabelAlphaTween = _nextLevelSkillLabel.gameObject.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			_nextSpecialLabelAlphaTween.onFinished += OnAlphaTweenFinished;

			_upgradeButtonCallBack.m_OnPress += OnUpgradeButtonClick;
			_closeButtonCallBack.m_OnPress += OnClosePopupClick;
		}

		/// <summary>
		/// Expects seven entries in this order: current energy (int), current skills
		/// (List&lt;string&gt;), next energy (int), next skills (List&lt;string&gt;), coin price
		/// (uint), bike frame key (string) and the localization key of the bike name (string). The
		/// unboxing casts require exactly these types.
		/// </summary>
		public override void Setting (params object[] setting)
		{	
			base.Setting (setting);

			// Stops any fade left over from an earlier showing and restores full opacity before
			// the new text is set.
			_nextSpecialLabelAlphaTween.Reset ();
			_nextSpecialLabelAlphaTween.enabled = false;
			_nextLevelSkillLabel.alpha = 1.0f;
			
			_currentSpecialLabelAlphaTween.Reset ();
			_currentSpecialLabelAlphaTween.enabled = false;
			_currentLevelSkillLabel.alpha = 1.0f;
			
			int energyPL = (int)setting[0];
			_currentLevelEnergyLabel.text = energyPL.ToString();
			
			object currentSpecialSkillObject = setting[1];
			_currentSpecialSkillList = (List<string>)currentSpecialSkillObject;

			// An empty list shows the translated "None", one skill is shown without fading, and
			// two or more start the fade cycle from the first entry.
			if (_currentSpecialSkillList.Count == 0)
			{
				_currentLevelSkillLabel.text = GameLocalizationManager.GetTranslateText("None");
			}
			else
			{
				_currentLevelSkillLabel.text = _currentSpecialSkillList[0];
				
				if (_currentSpecialSkillList.Count > 1)
				{
					_currentSpecialLabelAlphaTween.Reset();
					_currentSpecialLabelAlphaTween.Play (true);
				}
			}

			energyPL = (int)setting[2];
			_nextLevelEnergyLabel.text = energyPL.ToString();	
			
			object nextSpecialSkillObject = setting[3];
			_nextSpecialSkillList = (List<string>)nextSpecialSkillObject;

			if (_nextSpecialSkillList.Count == 0)
			{
				_nextLevelSkillLabel.text = GameLocalizationManager.GetTranslateText("None");
			}
			else
			{
				_nextLevelSkillLabel.text = _nextSpecialSkillList[0];

				if (_nextSpecialSkillList.Count > 1)
				{	
					_nextSpecialLabelAlphaTween.Reset ();
					_nextSpecialLabelAlphaTween.Play (true);
				}
			}

			// The price must be boxed as uint; a boxed int here would make the cast throw.
			uint coinPoint = (uint)setting[4];
			_coinPrice.text = coinPoint.ToString();
			_bikeFrameKey = (string)setting[5];
			_bikeName.text = GameLocalizationManager.GetTranslateText((string)setting[6]);
		}

		public void SetUpgradeButtonCallback (System.Action<string> bikeUpgradeClick)
		{
			_upgradeCallback = bikeUpgradeClick;
		}

		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			base.OnTweenScalePopupFinish(tweener);
		}

		/// <summary>
		/// Acts on release (isPress false), not on the initial press.
		/// </summary>
		private void OnUpgradeButtonClick (bool isPress)
		{
			if (!isPress)
			{
				// Hides the popup first, then invokes the callback with the frame key stored by
				// the last Setting call.
				Hide (true);
				_upgradeCallback (_bikeFrameKey);
			}
		}

		private void OnClosePopupClick (bool isPress)
		{
			if (!isPress)
			{
				Hide ();
			}
		}

		/// <summary>
		/// Both labels share _specialBonusIdx, wrapped to each list's length; e.g. 3 next skills
		/// cycles 1, 2, 0.
		/// </summary>
		public void OnAlphaTweenFinished (UITweener tweener)
		{
			// With no next-level skills there is nothing to cycle, so the tween is not replayed.
			if (_nextSpecialSkillList.Count == 0)
			{
				return;
			}
			
			_specialBonusIdx++;
			if (_specialBonusIdx >= _nextSpecialSkillList.Count)
			{
				_specialBonusIdx = 0;
			}
			
			_nextLevelSkillLabel.text = _nextSpecialSkillList[_specialBonusIdx];
			_nextSpecialLabelAlphaTween.Reset();
			_nextSpecialLabelAlphaTween.Play (true);
			
			// The current label cycles only when it has two or more entries. The modulo wraps the
			// shared index to this list's length; for example, index 2 with 2 current skills shows
			// entry 0.
			if (_currentSpecialSkillList.Count > 1)
			{
				_currentLevelSkillLabel.text = _currentSpecialSkillList[_specialBonusIdx % _currentSpecialSkillList.Count];
				_currentSpecialLabelAlphaTween.Reset();
				_currentSpecialLabelAlphaTween.Play (true);
			}
		}
	}
}
