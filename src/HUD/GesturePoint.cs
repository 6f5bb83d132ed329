using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// One point of the 3x3 trick gesture grid: its sprite pulses while it waits for the finger
	/// turns yellow when hit, and is tinted green on a success and red on a failure. m_ID is the grid index.
	/// </summary>
	public class GesturePoint : MonoBehaviour
	{
		public UISprite m_sprite;
		public TweenScale m_tweenScale;

		private Transform _cachTransform;

		public int m_ID { get; set; }
		public GestureHUD m_gestureHUD { get; set; }

		public Transform m_cachTransform
		{
			get
			{
				if (_cachTransform == null)
				{
					_cachTransform = transform;
				}
				return _cachTransform;
			}
		}

		public void PlayAnimation(bool loop)
		{
			m_sprite.color = Color.white;
			m_tweenScale.style = loop ? UITweener.Style.Loop : UITweener.Style.PingPong;
			m_tweenScale.Reset();
			m_tweenScale.Play(true);
		}

		public void StopAnimation()
		{
			StopTween();
			m_sprite.color = Color.yellow;
		}

		public void PlaySuccessAnimation()
		{
			m_sprite.color = Color.green;
		}

		public void PlayFailAnimation()
		{
			m_sprite.color = Color.red;
		}

		public void Reset()
		{
			StopTween();
			m_sprite.color = Color.white;
		}

		private void StopTween()
		{
			m_tweenScale.Reset();
			m_tweenScale.enabled = false;
		}
	}
}
