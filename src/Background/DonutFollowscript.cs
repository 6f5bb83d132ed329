using UnityEngine;

namespace Fenrivel.Background
{
	/// <summary>
	/// Keeps the background ring around the target: it follows the target's horizontal position
	/// and keeps its own height.
	/// </summary>
	public class DonutFollowscript : MonoBehaviour
	{
		public Transform m_target;
		public float m_followSpeed = 2.0f;

		public void Snap()
		{
			Follow(1.0f);
		}

		void LateUpdate()
		{
			Follow(m_followSpeed * Time.deltaTime);
		}

		void Follow(float blend)
		{
			if(m_target != null)
			{
				Vector3 position = transform.position;
				Vector3 goal = new Vector3(m_target.position.x, position.y, m_target.position.z);
				transform.position = Vector3.Lerp(position, goal, Mathf.Clamp01(blend));
			}
		}
	}
}
