using UnityEngine;

namespace Fenrivel.Brooster
{
	/// <summary>
	/// Asset describing one booster bought before a run: its type, price tier, icon and text keys.
	/// </summary>
	public class BroosterInfo : ScriptableObject
	{
		/// <summary>
		/// EBT_NONE is 0, so an unset reward reads as no booster.
		/// </summary>
		public enum EBroosterType
		{
			EBT_NONE,
			EBT_DOUBLE_XP,
			EBT_FAST_START,
			EBT_POWER_UP_TIME,
			EBT_SECOND_CHANCE,
		}

		public EBroosterType m_broosterType;
		public int m_priceTier;
		public string m_broosterName;
		public string m_descriptionKey1;
		public string m_descriptionKey2;
		public string m_iconSpriteName;
	}
}
