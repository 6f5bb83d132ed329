/*
 * Plays the falling clip when the rock starts and switches to the impact clip each time it hits a
 * collider on the "PlayerGround" layer.
 */
using UnityEngine;

namespace Fenrivel.Audios {
	public class FallingRockAudioPlayer : MonoBehaviour {
		[SerializeField]
		private AudioClip _fallingAudio;

		[SerializeField]
		private AudioClip _impactAudio;

		[SerializeField]
		private AudioSource _audioSource;
	
		private void Start () {
			_audioSource.clip = _fallingAudio;
			_audioSource.Play();
		}
	
		private void Update () {
	
		}

		private void OnCollisionEnter(Collision collisionInfo) {
			int playerGroundLayer = LayerMask.NameToLayer("PlayerGround");
			if (collisionInfo.collider.gameObject.layer == playerGroundLayer) {
				// Replacing the clip and calling Play cuts off the falling sound.
				_audioSource.clip = _impactAudio;
				_audioSource.Play();
			}
		}
	}
}
