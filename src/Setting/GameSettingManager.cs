/*
 * Owns the application's GameSetting, which is loaded from the given folder once, when the manager
 * is constructed.
 */
using UnityEngine;

using Fenrivel.Utility;

namespace Fenrivel.Setting
{
	public class GameSettingManager
	{
		public GameSetting m_gameSetting
		{
			private set;
			get;
		}
		
		public GameSettingManager(string folderPath, MonoCallback monoCallback)
		{
			m_gameSetting = new GameSetting(folderPath);
		}
	}

}
