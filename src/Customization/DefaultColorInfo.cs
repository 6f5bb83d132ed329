using UnityEngine;

namespace Fenrivel.Customization
{
	/// <summary>
	/// The colour a mask gets by default. The assets in Resources/Customization/DefaultColors are
	/// the free colours every model starts with.
	/// </summary>
	public class DefaultColorInfo : ScriptableObject
	{
		public EColorMask m_colorMask;
		public CustomizationColorInfo m_customizationColorInfo;
	}
}
