using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// One row of the obstacle table: the obstacle prefabs an ObstacleMarkPos of this name may get.
	/// </summary>
	[System.Serializable]
	public class ObstacleMapping
	{
		public string m_name;
		public GameObject[] m_prefabs;
	}
}
