/*
 * Computes randomized retry delays whose range doubles with each call until the collision cap.
 */
using System;

namespace Fenrivel.AWS {

	public class ExponentialBackoff {
		
		private int _collisionth;
		private int _maxCollisionth;
		private float _timeSlot;
		private int _expoResult;
		
		public ExponentialBackoff(int maxCollisionth, float timeSlot) {
			_maxCollisionth = maxCollisionth;
			_timeSlot = timeSlot;
			_expoResult = 1;
		}
		
		public float IncreaseCollisionAndGetDelay() {
			if (_collisionth < _maxCollisionth) {
				++_collisionth;
				_expoResult = (int)UnityEngine.Mathf.Pow(2, _collisionth);
			}
			
			// Range excludes its max, so the third call with a slot of 0.5 gives a delay from 0 to
			// 3.5.
			int randIntervals = UnityEngine.Random.Range(0, _expoResult);
			return _timeSlot * randIntervals;
		}
	}

}
