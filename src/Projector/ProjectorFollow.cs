using UnityEngine;

namespace Fenrivel.Projector	
{
    /// <summary>
    /// Projector follow player
    /// </summary>
	public class ProjectorFollow : MonoBehaviour {
		
		private Transform _playerTransform;
		private Transform _thisTransform;
		
		// Use this for initialization
		void Start () {
			_thisTransform = this.transform;
			
			// Expects an object tagged "Player" to exist when Start runs.
			GameObject player = GameObject.FindWithTag("Player");
			_playerTransform = player.transform;
		}
		
		// Update is called once per frame
		void LateUpdate () {
			// LateUpdate runs after the player has moved this frame, so the projector does not lag
			// a frame behind.
			_thisTransform.position = _playerTransform.position;
		}
	}

}
