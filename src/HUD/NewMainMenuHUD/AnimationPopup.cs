/*
 * Popup that, on Start, resets its sprite animation and plays the protein-bar UI sound through the
 * UIAudioManager object found by name. The other overrides only forward to the base Popup.
 */
using UnityEngine;
using Fenrivel.Audios;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class AnimationPopup : Popup 
	{
		[SerializeField]
		private UISpriteAnimation _spriteAnimation;
		
		protected override void Start ()
		{
			base.Start ();
			
			_spriteAnimation.Reset ();
			// GameObject.Find looks up an active object by name; if none is found, the sound is
			// skipped.
			GameObject uiAudioObj = GameObject.Find("UIAudioManager");
			if (uiAudioObj != null)
			{
				UIAudioManager uiAudioManager = uiAudioObj.GetComponent (typeof(UIAudioManager)) as UIAudioManager;
				uiAudioManager.PlayUISound (UIAudioManager.ESoundType.EST_EAT_PROTIEN_BAR);
			}
		}
		
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
		}
		
		public override void Show ()
		{
			base.Show ();
		}
		
		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
		}
	}
}
