/*
 * Drives a preview rider model whose wheels spin all the time. SetPreviewTrick sets the animator
 * parameters for a trick. EnablePreviewModel either shows the model, or hides it and deactivates
 * it once the animator is back in its "Default" state.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public class PlayerTrickPreviewAnimation : MonoBehaviour {
	
		private enum EAnimState{
			EAS_PLAYING,
			EAS_WAIT_TO_BE_DISABLED,
			EAS_DISABLED,
		};
	
		/// <summary>
		/// In degrees per second, which is three wheel turns each second.
		/// </summary>
		private const float WHEEL_SPEED = 1080;
		
		[SerializeField] private Animator _playerAnimator;
		[SerializeField] private Transform _frontWheelTransform;
		[SerializeField] private Transform _rearWheelTransform;
		private int _trickIntHash;
		private int _readyBoolHash;
		
		private Trick.ETrick _nextPreviewTrick;
		
		private EAnimState _animState;
		
		private float _idleTime;
		// Use this for initialization
		void Awake () {
	
		}
		
		void Start () {
			_animState = EAnimState.EAS_PLAYING;
			
			_trickIntHash = Animator.StringToHash("PlayTrick");
			_readyBoolHash = Animator.StringToHash("ReadyToPlayTrick");
	
		}
		
		void EnableMeshRenderer(bool enable){
			Component[] renderers = this.gameObject.GetComponentsInChildren(typeof(Renderer));
			for(int i=0; i < renderers.Length; ++i){		
				Renderer renderer = renderers[i] as Renderer;
				renderer.enabled = enable;
			}		
		}
		public void EnablePreviewModel(bool enable)
		{
			if(enable){
				EnableMeshRenderer(true);
				_animState = EAnimState.EAS_PLAYING;
				this.gameObject.SetActive(true);
			}else {
				
				if(this.gameObject.activeSelf){
					_playerAnimator.SetBool(_readyBoolHash, false);
					_playerAnimator.SetInteger(_trickIntHash, 0);
					// Renderers are hidden at once, but the object stays active until Update sees
					// the animator reach "Default".
					_animState = EAnimState.EAS_WAIT_TO_BE_DISABLED;					
					EnableMeshRenderer(false);
				}			
			}			
		}
		
		public void SetPreviewTrick(Trick.ETrick trick)
		{
			_nextPreviewTrick = trick;
		
			// Before Start the hash is still zero, so the trick stays in _nextPreviewTrick and
			// Update applies it later.
			if(this._trickIntHash != 0){
				_playerAnimator.SetBool(_readyBoolHash, true);
				_playerAnimator.SetInteger(_trickIntHash, (int)trick);
				
				_nextPreviewTrick = Trick.ETrick.NONE;
			}	
		}	
		
		void Update () {
			
			float wheelRotateAngle = Time.deltaTime * WHEEL_SPEED;
			_frontWheelTransform.Rotate(new Vector3(wheelRotateAngle,0,0));
			_rearWheelTransform.Rotate(new Vector3(wheelRotateAngle,0,0));
			
			
			if(_animState == EAnimState.EAS_WAIT_TO_BE_DISABLED)
			{
				if(_playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Default") )
				{
					// Renderers are switched back on before deactivating, so the model is visible
					// on its next activation.
					EnableMeshRenderer(true);
					_animState = EAnimState.EAS_DISABLED;	
					
					this.gameObject.SetActive(false);				
				}			
			}
			
			if(_nextPreviewTrick != Trick.ETrick.NONE){
				SetPreviewTrick(_nextPreviewTrick);
			}
	
		}
		
	}
}
