using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Shakes its object's local position for m_duration seconds of real time, fading from
	/// m_amplitude (NGUI pixels) to nothing, then puts it back where it was.
	/// </summary>
	public class UIShake : MonoBehaviour
	{
		public float m_duration = 0.3f;
		public float m_amplitude = 10.0f;

		private Vector3 _originalPosition;
		private float _timeLeft;

		public void Shake()
		{
			if (_timeLeft <= 0.0f)
			{
				_originalPosition = transform.localPosition;
			}
			_timeLeft = m_duration;
		}

		private void Update()
		{
			if (_timeLeft > 0.0f)
			{
				_timeLeft -= Time.unscaledDeltaTime;
				float amplitude = Mathf.Max(0.0f, _timeLeft) / m_duration * m_amplitude;
				transform.localPosition = _originalPosition + new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), 0.0f);
			}
		}
	}
}
