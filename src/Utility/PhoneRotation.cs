/*
 * Estimates the device's roll about the screen axis from the accelerometer. Update low-pass
 * filters Input.acceleration, turns the filtered gravity into a target angle and eases the current
 * angle toward it, exposing the result in radians and degrees. Because of the Conditional
 * attributes, calls to Update compile only in Android or iPhone builds, so elsewhere the angles
 * stay 0.
 */
using UnityEngine;
using System.Diagnostics;

namespace Fenrivel.Utility
{
    public class PhoneRotation : IPhoneRotation
    {
        private readonly float _sensitivity;

        private float _targetRadian;
        private float _currentRadian;
        private float _currentDegree;
        private float _currentRadianVelocity;
        /// <summary>
        /// Filtered acceleration carried across frames, starting at zero.
        /// </summary>
        private Vector3 _currentAcceleration;

        public PhoneRotation(float sensitivity)
        {
            _sensitivity = sensitivity;
            _currentRadian = 0.0f;
            _targetRadian = 0.0f;
            _currentDegree = 0.0f;
        }

        public float m_ZRotationRadian
        {
            get { return _currentRadian; }
        }
		
		public float m_ZRotationDegree
		{
			get{ return _currentDegree; }
		}

        public void OnDestroy()
        {
        }

        [Conditional("UNITY_ANDROID")]
        [Conditional("UNITY_IPHONE")]
        public void Update()
        {
            var dir = Input.acceleration;
            // Each frame moves about sensitivity times deltaTime of the gap; with sensitivity 5 at
            // 60 fps that is about 0.083. Unity's Lerp clamps the factor at 1.
            _currentAcceleration = Vector3.Lerp(_currentAcceleration, dir, _sensitivity * Time.deltaTime);
            // With the device near flat or face down (|z| above 0.8), the target roll is zero.
            if (_currentAcceleration.z > 0.8f || _currentAcceleration.z < -0.8f)
            {
                _targetRadian = 0.0f;
            }
            else
            {
                // Guards against dividing by a near-zero y when the device is held sideways; x
                // above 0.8 gives -π/2.
                if (Mathf.Approximately(_currentAcceleration.y, 0.0f) && _currentAcceleration.x > 0.8f)
                {
                    _targetRadian = -Mathf.PI/2;
                }
                else if (Mathf.Approximately(_currentAcceleration.y, 0.0f) && _currentAcceleration.x < -0.8f)
                {
                    _targetRadian = (Mathf.PI/2);
                }
                else
                {
                    // Atan keeps the angle within (-π/2, π/2); for example, x 0.5 and y -0.5 give
                    // atan(-1), which is -π/4.
                    _targetRadian = Mathf.Atan(_currentAcceleration.x/_currentAcceleration.y);
                }
            }
            // Skipped while time is stopped, which also avoids dividing by zero. Dividing the
            // scaled deltaTime by timeScale makes the easing speed ignore slow motion.
            if (Time.timeScale != 0.0f)
            {
				_currentRadian = Mathf.Lerp(_currentRadian, _targetRadian, 2.0f * _sensitivity * Time.deltaTime / Time.timeScale);
				// Rounds to 0.001 rad; for example, 0.12345 becomes 0.123.
				_currentRadian = 0.001f * Mathf.Round(_currentRadian * 1000f);  //to round off float
				// 57.29578 is 180/π, rounded here to 0.01 degree; 0.123 rad gives 7.0474, which
				// becomes 7.05.
				_currentDegree = 0.01f * Mathf.Round(_currentRadian * 57.29578f * 100f);
            }
        }
    }
}
