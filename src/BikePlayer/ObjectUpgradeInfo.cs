using System;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// One stat an upgrade level sets, e.g. energy 95.
	/// </summary>
	[Serializable]
	public class ObjectUpgradeElement
	{
		public EUpgradeType m_key;
		public float m_value;
	}

	/// <summary>
	/// The stats of one upgrade level; a list of these, indexed by level, is an object's upgrade
	/// table.
	/// </summary>
	[Serializable]
	public class ObjectUpgradeInfo
	{
		public ObjectUpgradeElement[] m_objectUpgradeElements;

		public static string GetUpgradeString(EUpgradeType key, float value)
		{
			return key + " " + value;
		}
	}
}
