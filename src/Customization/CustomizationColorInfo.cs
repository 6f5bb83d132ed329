using UnityEngine;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Asset for one colour on sale. Its id is the colour's Color32 text, e.g.
	/// "RGBA(255, 0, 0, 255)", since goods look colours up by that text.
	/// </summary>
	public class CustomizationColorInfo : ScriptableObject
	{
		public Color m_color;
		public int m_nutPriceTier;
		public int m_wrenchPriceTier;

		public string m_id
		{
			get { return ((Color32)m_color).ToString(); }
		}
	}
}
