using UnityEngine;

namespace Fenrivel.Items
{
	/// <summary>
	/// Base of the pickups placed on blocks; a block shows or hides all of them at once.
	/// </summary>
	public abstract class ItemBase : MonoBehaviour
	{
		public enum EItemtype
		{
			ESIT_ARMOR,
			ESIT_MAGNET,
			ESIT_FAST_FORWARD,
		}

		public abstract EItemtype GetItemType();
	}
}
