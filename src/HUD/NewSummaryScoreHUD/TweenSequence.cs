using UnityEngine;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
	/// <summary>
	/// Tweens played one after another: each starts from its beginning when the one before it
	/// ends. They stay still until Play.
	/// </summary>
	public class TweenSequence : MonoBehaviour
	{
		[SerializeField] private UITweener[] _tweens;

		private int _current;

		private void Awake()
		{
			for (int i = 0; i < _tweens.Length; ++i)
			{
				_tweens[i].enabled = false;
			}
		}

		public void Play()
		{
			_current = -1;
			PlayNext(null);
		}

		private void PlayNext(UITweener finished)
		{
			if (finished != null)
			{
				finished.onFinished -= PlayNext;
			}
			_current++;
			if (_current < _tweens.Length)
			{
				UITweener tween = _tweens[_current];
				tween.onFinished += PlayNext;
				tween.Reset();
				tween.Play(true);
			}
		}
	}
}
