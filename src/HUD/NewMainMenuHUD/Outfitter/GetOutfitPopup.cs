/*
 * Announces a newly obtained item and hides itself after a set time. It picks one of two icon
 * slots from the texture name and plays a UI sound on Show. The countdown in Update runs only
 * after the opening scale tween finishes, so the duration counts from the end of the animation. A
 * duration of 0 or less leaves the popup open until something else hides it.
 */
using Fenrivel.Audios;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class GetOutfitPopup : Popup 
	{	
		[SerializeField] private UITexture _icon;
		[SerializeField] private UITexture _bikeIcon;
		[SerializeField] private UILabel _itemDesc;
		
		private float _duration;
		
		private bool _finishShowing;
		
		protected override void OnInitialize()
		{
			base.OnInitialize();
		}
		
		public void Setting(Texture2D icon, string itemDesc, float duration)
		{
			_duration = duration;
			
			_itemDesc.text = itemDesc;
			
			// LastIndexOf > 0 needs "bike" or "pack" to occur after the first character. A name
			// that contains "bike" only at its start gives 0 and uses the regular icon.
			if( icon.name.LastIndexOf("bike") > 0 || icon.name.LastIndexOf("pack") > 0)
			{
				_icon.gameObject.SetActive(false);
				_bikeIcon.gameObject.SetActive(true);
				
				_bikeIcon.mainTexture = icon;
			}
			else
			{
				_icon.gameObject.SetActive(true);
				_bikeIcon.gameObject.SetActive(false);
				
				_icon.mainTexture = icon;
			}
			
			_finishShowing = false;
			
		}
		
		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			base.OnTweenScalePopupFinish(tweener);
			
			// The flag is set only when the tween ends in the shown state, so a closing tween
			// stops the countdown.
			if( m_show)
			{
				_finishShowing = true;
			}
			else
			{
				_finishShowing = false;
			}
		}
		
		public override void Show()
		{
			base.Show();
			
			GameObject go = GameObject.Find("UIAudioManager");
			
			// If no object named UIAudioManager exists, the popup shows without sound.
			if( go != null)
			{
				UIAudioManager audioManager = go.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
				
				audioManager.PlayUISound(UIAudioManager.ESoundType.EST_DISPLAY_NEW_ITEM);
			}
		}
		
		private void Update()
		{
			// Once _duration reaches 0 this condition is false, so Hide is called only once per
			// Setting.
			if( _finishShowing && _duration > 0)
			{
				_duration -= Time.deltaTime;
				
				if( _duration <= 0)
				{
					Hide();
				}
				
			}
		}
		
	}
}
