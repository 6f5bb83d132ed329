/*
 * Does the reverse: places an NGUI element at the screen spot of a 3D reference transform, on each
 * enabled axis, and recomputes only when the reference moves, in the editor too.
 */
using UnityEngine;

namespace Fenrivel.HUD {
	using Camera = UnityEngine.Camera;
	[ExecuteInEditMode]
	public class AdjustNGUIPosBaseOn3D : MonoBehaviour {
		public Transform m_ReferenceTransform;
		public Camera m_3DCamera;
		public Camera m_uiCamera;
		public bool m_updateX = true;
		public bool m_updateY = true;
		
		public bool _runOnlyOnce;
		
		private Vector3 _cachReferencePos;
		
		private bool _cachPosYet = false;
		
		private Transform _thisTransform;
		
		void Start() {
			AdjustPos();
			
			if (Application.isPlaying) {
				// The one-off adjustment has already run above, without waiting a frame.
				if (_runOnlyOnce) {
					Destroy(this);
				}
			}
		}

		#region update loop
		protected virtual void Update() {
			AdjustPos();
		}
		#endregion

		public void AdjustPos() {
			if (m_ReferenceTransform == null || m_3DCamera == null || m_uiCamera == null) {
				return;
			}
			
			if (_thisTransform == null) {
				_thisTransform = transform;
			}
			
			if (!_cachPosYet || m_ReferenceTransform.position != _cachReferencePos) {
				
				_cachPosYet = true;
				_cachReferencePos = m_ReferenceTransform.position;
				Vector3 pos = m_3DCamera.WorldToViewportPoint(m_ReferenceTransform.position);
				// Only x and y of the mapped point are copied below, so its depth does not matter.
				pos.z = 0.0f;
				Vector3 ngui_pos = m_uiCamera.ViewportToWorldPoint(pos);
			
				Vector3 org_pos = _thisTransform.position;
				if (m_updateX) {
					org_pos.x = ngui_pos.x;
				}
				
				if (m_updateY) {
					org_pos.y = ngui_pos.y;
				}
				
				// Converts to the parent's local space, so the element must have a parent.
				Vector3 setPos = _thisTransform.parent.InverseTransformPoint(org_pos);
				// Casting truncates toward zero, e.g. 12.7 gives 12 and -3.6 gives -3, which keeps
				// the element on whole local units.
				setPos.x = (int)setPos.x;
				setPos.y = (int)setPos.y;
				_thisTransform.localPosition = setPos;
			}
		}
	}
}
