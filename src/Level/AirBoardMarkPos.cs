using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// Marks where a pooled air board or bill board is hung on a block.
	/// </summary>
	public class AirBoardMarkPos : MonoBehaviour
	{
	}
}
