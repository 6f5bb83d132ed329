/*
 * Lets an animated rider fall into physics. While enabled, the animator drives kinematic bodies.
 * When the animator returns to its "Nothing" state after playing something, or the child trigger
 * is entered, SwitchToRagdoll hands the body to physics with the rider's last measured velocity.
 * Disabling leaves the bodies non-kinematic with zero velocity.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public class PlayerRagdoll : MonoBehaviour {
	
		public Rigidbody[] m_ragDollParts;
		public Rigidbody m_ragDollSpline;
		public Animator m_ragDollAnimator;
		public GameObject m_Trigger;
		public float m_forceApplyOnRagdoll = 30;
	
		public bool m_UsedRagdoll{ get; private set; }
		/// <summary>
		/// True once physics has taken over and the root body has nearly stopped, meaning its
		/// squared speed is below 0.05.
		/// </summary>
		public bool m_FinishPlayDead{ 
			get { return m_UsedRagdoll && (m_ragDollSpline.velocity.sqrMagnitude < 0.05f); }

		}
		
		void OnEnable()
		{	
			SetRagDollKinematic(true);
			m_ragDollAnimator.enabled = true;
			if (_thisTransform == null)
			{
				_thisTransform = this.transform;
			}
			_prevPos = _thisTransform.position;
			
			m_UsedRagdoll = false;
			_isPlayingAnim = false;
		}
		
		void OnDisable()
		{
			SetRagDollKinematic(false);
			ClearRagdollForce();
			m_ragDollAnimator.enabled = false;
			m_UsedRagdoll = false;
		}
	
		void ClearRagdollForce()
		{
			for ( int i = 0 ; i < m_ragDollParts.Length ; ++i)
			{
				m_ragDollParts[i].velocity = Vector3.zero;
				m_ragDollParts[i].angularVelocity = Vector3.zero;
			}
		}
	
		void SetRagDollKinematic(bool isKinematic)
		{
			for ( int i = 0 ; i < m_ragDollParts.Length ; ++i)
			{
				m_ragDollParts[i].isKinematic = isKinematic;
			}
		}
		
		void AddExplosionForceToRigidBody(float power, Vector3 pos, float radius)
		{
			for ( int i = 0 ; i < m_ragDollParts.Length ; ++i)
			{
				m_ragDollParts[i].AddExplosionForce(power, pos, radius);
			}
		}
		
		void AddForceToRagdoll(Vector3 force, ForceMode mode)
		{
			for ( int i = 0 ; i < m_ragDollParts.Length ; ++i)
			{
				m_ragDollParts[i].AddForce(force, mode);
			}
		}
		
		void Start () {
			// The trigger component is added at run time and calls back here, so any trigger entry
			// ends the animation at once.
			PlayerRagdollTrigger ragdollTrigger = (PlayerRagdollTrigger)m_Trigger.AddComponent(typeof(PlayerRagdollTrigger));
			ragdollTrigger.m_CallBack = new PlayerRagdollTrigger.OnTriggerCallBack(OnRagDollTriggerEnter);
			
			_nothingStateHash = Animator.StringToHash("Base Layer.Nothing");
		}
		
		private Vector3 _speed;
		private Vector3 _prevPos;
		private Transform _thisTransform;
	
		private int _nothingStateHash;
		
		private bool _isPlayingAnim;
		void Update () {
			
			AnimatorStateInfo currentAnimState = m_ragDollAnimator.GetCurrentAnimatorStateInfo(0);
			// Records that the animator has left "Nothing", so the later return to that state can
			// be told apart from the start.
			if(!_isPlayingAnim && m_ragDollAnimator.enabled && currentAnimState.nameHash != _nothingStateHash){
				_isPlayingAnim = true;
			}
			
			
			if (!m_UsedRagdoll && _isPlayingAnim){
				if (currentAnimState.nameHash == _nothingStateHash
				    && m_ragDollAnimator.IsInTransition(0) == false)
				{				
					SwitchToRagdoll();
				}
				// Speed is the transform's movement per frame: 0.2 units in 0.02 s is 10 units/s.
				// It feeds the force in SwitchToRagdoll.
				_speed = (_thisTransform.position - _prevPos) / Time.deltaTime;
				_prevPos = _thisTransform.position;
			}
		}
	
		public void SwitchToRagdoll() {
		    if (!m_UsedRagdoll) {
		        m_ragDollAnimator.enabled = false;
		        // VelocityChange ignores mass, so the root body gains the measured velocity times
		        // m_forceApplyOnRagdoll before the parts stop being kinematic.
		        m_ragDollSpline.AddForce(_speed * m_forceApplyOnRagdoll, ForceMode.VelocityChange);
		        SetRagDollKinematic(false);
		        m_UsedRagdoll = true;                
		    }
		}
		void OnRagDollTriggerEnter()
		{
			SwitchToRagdoll();
		}
	}
}
