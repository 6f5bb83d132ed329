using UnityEngine;

namespace Fenrivel.Config
{
	/// <summary>
	/// The asset at Resources/GameConfig/configProxy; points at the GameConfig the game runs with.
	/// </summary>
	public class ConfigProxy : ScriptableObject
	{
		public GameConfig m_gameConfig;
	}
}
