using UnityEngine;

namespace Fenrivel.AoE
{
	/// <summary>
	/// The beast of the mud: it chases the rider a few metres behind while the rider is slowed
	/// in the mud, and goes when the rider gets out.
	/// </summary>
	public class MudBeast : MonoBehaviour
	{
		private const float CHASE_RATE = 5.0f;

		private Transform _target;
		private float _distance;

		public void Follow(Transform target, float distance)
		{
			_target = target;
			_distance = distance;
		}

		public void Leave()
		{
			Destroy(gameObject);
		}

		void Update()
		{
			if (_target != null)
			{
				Vector3 goal = _target.position - _distance * _target.forward;
				transform.position = Vector3.Lerp(transform.position, goal, Mathf.Min(1.0f, CHASE_RATE * Time.deltaTime));
				transform.rotation = _target.rotation;
			}
		}
	}
}
