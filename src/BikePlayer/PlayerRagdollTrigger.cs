/*
 * Calls the assigned callback, if any, whenever a collider enters this object's trigger.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public class PlayerRagdollTrigger : MonoBehaviour {
	
		public delegate void OnTriggerCallBack();
		
		public OnTriggerCallBack m_CallBack;
		void OnTriggerEnter () {
			if(m_CallBack != null){
				m_CallBack();
			}
		}
	}
}
