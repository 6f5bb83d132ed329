/*
 * Moves the bike one lane sideways. It picks a target horizontal offset and hands BikeController a
 * sideways speed that reaches it in 0.5 s, together with a small hop.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public class PlayerSideSteppingState {
		
		private BikeController _bikeController;
		private readonly float _sideStepDuration = 0.5f;

		public PlayerSideSteppingState(BikeController bikeController){
			_bikeController = bikeController;
		}
		public bool m_isStepping { get { return _bikeController.m_isSideStepping; } }
		
		private Level.Lane GetCurrentLaneObject()
		{
			
			// Casts 5 units down from 1 unit above the player, so only ground within 4 units below
			// the player counts.
			Ray ray = new Ray(
				((_bikeController.m_player.transform.position) + 1f * Vector3.up),
				Vector3.down
				);
			RaycastHit hit;
			hit = new RaycastHit();
		
			if (Physics.Raycast(ray, out hit, 5f))
			{
				return hit.collider.gameObject.GetComponent( typeof(Level.Lane) ) as Level.Lane;
			}
	
			return null;
		}
		
		public void SideStep(ESideStepDir direction)
		{
			if(m_isStepping)
			{
				return;
			}
			
			float newOffSetX = float.NaN;
			
			Level.Lane currentLaneObject = GetCurrentLaneObject();
			
			if(currentLaneObject != null)
			{
				// With a lane underfoot, the offset shifts by the world x distance to the
				// neighbouring lane. If there is no neighbour on that side, the target stays NaN
				// and nothing happens.
				if(direction == ESideStepDir.LEFT && currentLaneObject.m_leftLane != null){
					newOffSetX = _bikeController.m_OffsetX + currentLaneObject.m_leftLane.transform.position.x - _bikeController.m_player.transform.position.x;
				}else if(direction == ESideStepDir.RIGHT && currentLaneObject.m_rightLane != null){
					newOffSetX = _bikeController.m_OffsetX + currentLaneObject.m_rightLane.transform.position.x - _bikeController.m_player.transform.position.x;
				}
			}
			else
			{				
				float currentOffSetX = _bikeController.m_OffsetX;
				float maxOffSetX = _bikeController.m_MaxOffSetX;
				// Without a lane, there are three slots at -0.5, 0 and 0.5 of the maximum offset.
				// With a maximum of 4, stepping left from 1.6 goes to 0, from 0 goes to -2, and
				// from -2 does nothing.
				if(direction == ESideStepDir.LEFT){
					if( currentOffSetX > 0.3f * maxOffSetX){
						newOffSetX = 0f;
					}else if( currentOffSetX > -0.5f * maxOffSetX){	
						newOffSetX = -0.5f * maxOffSetX;
					}
				}else if(direction == ESideStepDir.RIGHT){
					if(currentOffSetX < -0.3f * maxOffSetX){
						newOffSetX = 0f;
					}else if( currentOffSetX < 0.5f * maxOffSetX){	
						newOffSetX = 0.5f * maxOffSetX;
					}
				}
								
			}
			
			if(!float.IsNaN(newOffSetX)){
				this.SideStep(newOffSetX);
			}
				
				
		}

		public void SideStep(float targetOffset)
		{
			float currentOffsetX = _bikeController.m_OffsetX;
			
			float sideStepSpeed = (targetOffset - currentOffsetX)/_sideStepDuration;
			
			
			// The value g·T²/8 is the peak height of a hop lasting T. With T of 0.5 and gravity of
			// 9.81 it is about 0.31.
			_bikeController.Jump(-Physics.gravity.y * 0.125f * _sideStepDuration * _sideStepDuration);
			
			_bikeController.SideStep(sideStepSpeed, targetOffset);
		}
		
	}
}
