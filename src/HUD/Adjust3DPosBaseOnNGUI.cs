/*
 * Moves this object in the 3D scene so that on screen it lines up with a reference transform seen
 * through the NGUI camera. The reference's viewport position is mapped through the 3D camera at
 * the object's current depth, and the mapping is redone only when the reference moves, in the
 * editor as well.
 */
using UnityEngine;
using System.Collections;

namespace Fenrivel.HUD {
	using Camera = UnityEngine.Camera;
	[ExecuteInEditMode]
	public class Adjust3DPosBaseOnNGUI : MonoBehaviour {
		[SerializeField]
		private Camera _nguiCamera;
		
		[SerializeField]
		private Camera _3dCamera;
		
		[SerializeField]
		protected Transform _referenceTransform;
		
		[SerializeField]
		private bool _runOnlyOnce;

        private Vector3 _referencePos;
		
		private bool _cachPosYet = false;
		
		private Transform _thisTransform;
		
		#region ready time
		void OnEnable() {
			StartCoroutine(PreAdjustPos());
		}
		#endregion

		private IEnumerator PreAdjustPos() {
			if (Application.isPlaying) {
				// In play mode the first adjustment waits one frame.
				yield return null;
				
				if (_runOnlyOnce) {
					// Destroy takes effect at the end of the frame, so the adjustment below still
					// runs once.
					Destroy(this);
				}
				
				AdjustPos();
			}
			else {
				AdjustPos();
			}
		}

		public void AdjustPos() {
			if (_nguiCamera == null || _3dCamera == null || _referenceTransform == null) {
				return;
			}
			
			if (_thisTransform == null) {
				_thisTransform = transform;
			}

            Vector3 referencePos = _referenceTransform.position;
            if (!_cachPosYet || (_referencePos != referencePos)) {               
				_cachPosYet = true;
                _referencePos = referencePos;
				Vector3 pos = _nguiCamera.WorldToViewportPoint(_referenceTransform.position);
				Transform cameraTransform = _3dCamera.transform;
				// Depth is the distance along the camera's forward axis: a camera at the origin
				// facing +z and an object at z = 10 give 10, so the object keeps that depth.
				float dotResult = Vector3.Dot(cameraTransform.forward, _thisTransform.position - cameraTransform.position);
				pos.z = dotResult;
				Vector3 worldPos = _3dCamera.ViewportToWorldPoint(pos);
				if (_thisTransform.position != worldPos) {
					_thisTransform.position = worldPos;
				}
			}
		}
		
		#region update loop
		protected virtual void Update() {
			AdjustPos();
		}
		#endregion
	}
}
