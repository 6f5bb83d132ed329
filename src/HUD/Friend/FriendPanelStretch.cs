/*
 * Runs every frame, also in edit mode. It stretches the scoreboard background to the UI root's
 * active height minus the friend bar height and a gap. It then moves the background vertically in
 * camera space, by half the height left over, and snaps its local y to a whole unit. With
 * m_runOnlyOnce set, the component removes itself after its first frame in play mode.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using UnityEngine;

	[ExecuteInEditMode]
	public class FriendPanelStretch : MonoBehaviour {

		public UIRoot m_uiRoot;
		public Transform m_friendBarSpriteTrans;
		public Transform m_uiCameraTransform;
		public Transform m_scoreboardBackgroundTransform;
		public float m_gapBetweenFriendBarInPixel = 5;
		public Boolean m_runOnlyOnce = false;
		

		void Update() {
			if( m_uiRoot != null && m_friendBarSpriteTrans != null && m_uiCameraTransform != null && m_scoreboardBackgroundTransform != null ) {
				
				Single barHeight = m_friendBarSpriteTrans.localScale.y;
				Single uiRootActiveHeight = m_uiRoot.activeHeight;
				// Example: an active height of 640, a bar height of 80 and a gap of 5 give a
				// background height of 555.
				Single newBackgroundHeight = uiRootActiveHeight - barHeight - m_gapBetweenFriendBarInPixel;
				
				// stretch
				if( m_scoreboardBackgroundTransform.localScale.y != newBackgroundHeight ) {
					Vector3 scale = m_scoreboardBackgroundTransform.localScale;
					scale.y = newBackgroundHeight;
					m_scoreboardBackgroundTransform.localScale = scale;
				}

				// reposition
				Vector3 onCameraPlanePos = m_uiCameraTransform.InverseTransformPoint( m_scoreboardBackgroundTransform.position );
				// Continuing the example, y becomes 0.5 * (640 - 555) = 42.5 in the camera's local
				// space.
				onCameraPlanePos.y = 0.5f * (uiRootActiveHeight-newBackgroundHeight);
				Vector3 newPosInWorldSpace = m_uiCameraTransform.TransformPoint( onCameraPlanePos );
				Vector3 newLocalPos = newPosInWorldSpace;
				if( m_scoreboardBackgroundTransform.parent != null ) {
					newLocalPos = m_scoreboardBackgroundTransform.parent.InverseTransformPoint( newPosInWorldSpace );
				}
				// Rounding keeps the sprite on whole units, and the comparison below avoids
				// rewriting an unchanged position.
				newLocalPos.y = Mathf.Round( newLocalPos.y );
				if( m_scoreboardBackgroundTransform.localPosition != newLocalPos ) {
					m_scoreboardBackgroundTransform.localPosition = newLocalPos;
				}
			}
			if( m_runOnlyOnce && Application.isPlaying ) {
				Destroy( this );
			}
			
		}
	}
}
