/*
 * Advances the particle system by hand each frame, using the delta from UpdateRealTimeDelta
 * instead of the normal automatic playback.
 */
using UnityEngine;

namespace Fenrivel.Particles{
	public class ParticleIgnoreTimeScale : IgnoreTimeScale {
		private ParticleSystem _particle;
		public bool m_prewarm;
		void Start() {
			_particle = GetComponent<ParticleSystem>();
			_particle.playOnAwake = false;
			if ( m_prewarm ) {
				// Restarts and advances the system by one start lifetime, so it appears already
				// filled with particles on its first frame.
				_particle.Simulate( _particle.startLifetime, true, true ); 
			}
		}
		
		void Update() {
			var realtimeDelta = UpdateRealTimeDelta();
			// Passing false for restart continues from the current state instead of rewinding it.
			_particle.Simulate( realtimeDelta, true, false );
		}
	}
}
