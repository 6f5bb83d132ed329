/*
 * Each LateUpdate eases the camera toward the current mode's offset, transformed from the target's
 * local frame into world space. It then aims at a point ahead of the target, adds the phone's
 * roll, and adds any shake. SnapCamera runs the same step with a full blend, so the camera jumps
 * straight to its place.
 */
using UnityEngine;
using Fenrivel.Utility;

namespace Fenrivel.Camera
{
	/// <summary>
	/// Follows the target from the offset (in the target's frame) of the current camera mode,
	/// looking a little ahead of it, rolled with the phone and shaken on request.
	/// </summary>
	public class DynamicCamera : MonoBehaviour
	{
		public Transform m_target;
		/// <summary>
		/// Indexed by ECameraMode: DEFAULT, LEFT, RIGHT, BEHIND.
		/// </summary>
		public Vector3[] m_modeOffsets = { new Vector3(0, 3, -6), new Vector3(-3, 3, -5), new Vector3(3, 3, -5), new Vector3(0, 2, -9) };
		public float m_lookAhead = 4.0f;
		public float m_followSpeed = 5.0f;
		public float m_lightShakeAmount = 0.1f;
		public float m_heavyShakeAmount = 0.4f;
		public float m_shakeDuration = 0.3f;

		private ECameraMode _cameraMode = ECameraMode.DEFAULT;
		private IPhoneRotation _phoneRotation;
		private float _shakeAmount;
		private float _shakeTimeLeft;

		public void SetIPhoneRotation(IPhoneRotation phoneRotation)
		{
			_phoneRotation = phoneRotation;
		}

		public void ChangeCameraMode(ECameraMode cameraMode)
		{
			_cameraMode = cameraMode;
		}

		public void LightShake()
		{
			Shake(m_lightShakeAmount);
		}

		public void HeavyShake()
		{
			Shake(m_heavyShakeAmount);
		}

		public void SnapCamera()
		{
			Follow(1.0f);
		}

		void LateUpdate()
		{
			Follow(m_followSpeed * Time.deltaTime);
		}

		void Shake(float amount)
		{
			// A shake that arrives during another keeps the larger amount and restarts the timer.
			_shakeAmount = (_shakeTimeLeft > 0.0f) ? Mathf.Max(_shakeAmount, amount) : amount;
			_shakeTimeLeft = m_shakeDuration;
		}

		void Follow(float blend)
		{
			if(m_target == null)
			{
				return;
			}
			Vector3 desired = m_target.TransformPoint(m_modeOffsets[(int)_cameraMode]);
			// The blend is a fraction of the remaining gap, not a speed. For example, 5 × 0.02 s
			// moves 0.1 of the way.
			transform.position = Vector3.Lerp(transform.position, desired, Mathf.Clamp01(blend));
			transform.LookAt(m_target.position + m_target.forward * m_lookAhead);
			if(_phoneRotation != null)
			{
				transform.Rotate(0.0f, 0.0f, _phoneRotation.m_ZRotationDegree);
			}
			if(_shakeTimeLeft > 0.0f)
			{
				_shakeTimeLeft -= Time.deltaTime;
				Vector3 shake = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
				// The shake is added after LookAt, so it moves the camera without re-aiming it. It
				// fades linearly: with 0.4 and 0.15 of 0.3 s left, each axis moves at most 0.2.
				transform.position += shake * (_shakeAmount * Mathf.Max(0.0f, _shakeTimeLeft) / m_shakeDuration);
			}
		}
	}
}
