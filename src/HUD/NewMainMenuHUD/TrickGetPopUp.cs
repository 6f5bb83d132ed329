using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Announces a newly learnt trick with its icon and name, and hides itself once the given time
	/// has passed after its opening tween; a duration of zero or less keeps it up.
	/// </summary>
	public class TrickGetPopUp : Popup
	{
		[SerializeField] private UITexture _icon;
		[SerializeField] private UILabel _trickName;

		private float _duration;
		private bool _finishShowing;

		public void Setting(string trickName, float duration, GesturePattern pattern)
		{
			_trickName.text = trickName;
			_icon.mainTexture = pattern.m_icon;
			_duration = duration;
			_finishShowing = false;
		}

		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			base.OnTweenScalePopupFinish(tweener);
			_finishShowing = m_show;
		}

		private void Update()
		{
			if (_finishShowing && _duration > 0)
			{
				_duration -= Time.deltaTime;
				if (_duration <= 0)
				{
					Hide();
				}
			}
		}
	}
}
