/*
 * File names for each settings group, all under Unity's persistent data folder, which is read once
 * when this class is first used.
 */
using UnityEngine;

namespace Fenrivel.Setting {
	public class SettingDefaultSavePathInfo {
		public static readonly string m_settingFolderPath = Application.persistentDataPath;
		public static readonly string m_audioSettingFileName = "audioSetting.json";
		public static readonly string m_graphicSettingFileName = "graphicSetting.json";
		public static readonly string m_otherSettingFileName = "otherSetting.json";
		public static readonly string m_inputSettingFileName = "inputSetting.json";
		public static readonly string m_gameReviewSettingFileName = "gameReviewSetting.json";
	}
}
