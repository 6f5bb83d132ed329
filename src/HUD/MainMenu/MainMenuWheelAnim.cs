/*
 * While the animator's layer-0 state is in its first pass, spins both wheels about their local x
 * axis at rates read from the curves.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	public class MainMenuWheelAnim : MonoBehaviour
	{
		public Transform m_frontWheelTransform;
		public Transform m_rearWheelTransform;
		
		public Animator m_animator;
		public AnimationCurve m_frontAnimationCurve;
		public AnimationCurve m_rearAnimationCurve;
		
		public float m_speedFactor = 10;
		
		private void Update()
		{
			AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(0);
			
			if (state.normalizedTime < 1f)
			{
				float frontOffset = m_frontAnimationCurve.Evaluate(state.normalizedTime);
				float rearOffset  = m_rearAnimationCurve.Evaluate(state.normalizedTime);
				
				// Curve value times speed factor is in degrees per second, so a curve value of 1
				// with m_speedFactor 10 gives 10 degrees per second.
				m_frontWheelTransform.Rotate(frontOffset * m_speedFactor * Time.deltaTime, 0f, 0f);
				m_rearWheelTransform.Rotate(rearOffset  * m_speedFactor * Time.deltaTime, 0f, 0f);
			}
		}
	}
}
