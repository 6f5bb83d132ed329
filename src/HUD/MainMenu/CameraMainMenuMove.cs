/*
 * Slides this object in a straight line from its start position to a target, driven each
 * LateUpdate by how far the character animator's layer-0 state has played.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	public class CameraMainMenuMove : MonoBehaviour
	{
		public Animator m_characterAnimator;
		public Transform m_endPosition;

		private Vector3 _startPosition;
		private Vector3 _endPosition;
		private Transform _cachTransform;

		public float m_resetDuration = 0.25f;
		
		void OnDrawGizmos ()
		{
			if (m_endPosition != null) {
				Color cur = Gizmos.color;
				Gizmos.color = Color.red;
				if (_cachTransform == null) {
					_cachTransform = transform;
				}
				Gizmos.DrawLine (_cachTransform.position, m_endPosition.position);
				Gizmos.color = cur;
			}
		}
		
		void Awake ()
		{
			_cachTransform = transform;
			
			_startPosition = _cachTransform.position;
			// Both ends are captured once in Awake, so moving m_endPosition afterwards has no
			// effect.
			_endPosition = m_endPosition.position;
		}
		
		void LateUpdate ()
		{
			AnimatorStateInfo state = m_characterAnimator.GetCurrentAnimatorStateInfo (0);
			
			// For example, normalizedTime 0.5 puts the object halfway; from 1 on it stops moving
			// and stays where it last was.
			if (state.normalizedTime < 1f) {
				_cachTransform.position = Vector3.Lerp (_startPosition, _endPosition, state.normalizedTime);
			}
		}
	}
}
