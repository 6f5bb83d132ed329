/*
 * Serializable fog settings: colour, near and far range, and density. The copy constructor copies
 * each field from another instance.
 */
using UnityEngine;

namespace Fenrivel.Enviroment
{
	[System.Serializable]
	public class FogValue
	{
		public Color m_fogColor;
		public float m_nearFogRange;
		public float m_farFogRange;
		public float m_fogDensity;

		public FogValue(FogValue fogValue)
		{
			m_fogColor = fogValue.m_fogColor;
			m_nearFogRange = fogValue.m_nearFogRange;
			m_farFogRange = fogValue.m_farFogRange;
			m_fogDensity = fogValue.m_fogDensity;
		}
	}
}
