using UnityEngine;

namespace Fenrivel.Enviroment
{
	/// <summary>
	/// Wind around a target, published to the shaders as "_WindDirection". While started, every
	/// gust period it turns to a new direction, a random angle (between the minimum and maximum,
	/// to either side) off the target's heading, and eases toward it.
	/// </summary>
	public class WindGenerator
	{
		private const string WIND_SHADER_PROPERTY = "_WindDirection";

		private Transform _target;
		private float _strength;
		private float _gustPeriod;
		private float _minAngle;
		private float _maxAngle;
		private float _gustTimer;
		private bool _isBlowing = false;
		private Vector3 _targetWind = Vector3.zero;
		private Vector3 _wind = Vector3.zero;

		/// <summary>
		/// Does nothing while the wind already blows.
		/// </summary>
		public void StartWind(Transform target, float strength, float gustPeriod, float minAngle, float maxAngle)
		{
			if(_isBlowing)
			{
				return;
			}
			_target = target;
			_strength = strength;
			_gustPeriod = gustPeriod;
			_minAngle = minAngle;
			_maxAngle = maxAngle;
			_gustTimer = 0.0f;
			_isBlowing = true;
		}

		public void StopWind()
		{
			if(_isBlowing)
			{
				_isBlowing = false;
				_targetWind = _wind = Vector3.zero;
				Shader.SetGlobalVector(WIND_SHADER_PROPERTY, _wind);
			}
		}

		public void Update()
		{
			if(!_isBlowing)
			{
				return;
			}
			_gustTimer -= Time.deltaTime;
			if(_gustTimer <= 0.0f)
			{
				_gustTimer = _gustPeriod;
				float angle = Random.Range(_minAngle, _maxAngle) * (Random.value < 0.5f ? -1.0f : 1.0f);
				_targetWind = Quaternion.AngleAxis(angle, Vector3.up) * _target.forward * _strength;
			}
			_wind = Vector3.Lerp(_wind, _targetWind, Time.deltaTime);
			Shader.SetGlobalVector(WIND_SHADER_PROPERTY, _wind);
		}

		public void OnDrawGizmos()
		{
			if(_isBlowing)
			{
				Gizmos.DrawLine(_target.position, _target.position + _wind * 10.0f);
			}
		}

		public void OnGUI()
		{
			if(_isBlowing)
			{
				GUI.Label(new Rect(10, 10, 300, 20), "Wind " + _wind);
			}
		}
	}
}
