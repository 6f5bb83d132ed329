using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// What a ground collider is made of, for the wheel effects.
	/// </summary>
	public class ColliderInfo : MonoBehaviour
	{
		public enum ESurfaceType
		{
			DIRT,
			GRASS,
			STONE,
			WOOD,
		}

		public ESurfaceType m_surfaceType = ESurfaceType.DIRT;

		/// <summary>
		/// Only dirt throws up dust under the wheels.
		/// </summary>
		public static bool CanCauseDirtSmoke(ESurfaceType surfaceType)
		{
			return surfaceType == ESurfaceType.DIRT;
		}
	}
}
