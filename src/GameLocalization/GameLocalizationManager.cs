using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;
using Fenrivel.Setting;

namespace Fenrivel.GameLocalization
{
	/// <summary>
	/// Translates text keys into the chosen language. The tables are one JSON object per language
	/// name ("ENGLISH", "BAHASA MELAYU") in Resources/GameLocalization/texts. Until ChangeLanguage
	/// is called, the language saved in the other-settings file is used, or English.
	/// </summary>
	public static class GameLocalizationManager
	{
		private const string DEFAULT_LANGUAGE = "ENGLISH";
		private static Dictionary<string, object> _texts;

		public static void ChangeLanguage(string language)
		{
			TextAsset asset = (TextAsset)Resources.Load("GameLocalization/texts", typeof(TextAsset));
			Dictionary<string, object> tables = JsonReader.Deserialize(asset.text) as Dictionary<string, object>;
			object table;
			if (language == null || !tables.TryGetValue(language, out table))
			{
				Debug.LogWarning("GameLocalizationManager: no texts for " + language + ", using " + DEFAULT_LANGUAGE);
				table = tables[DEFAULT_LANGUAGE];
			}
			_texts = (Dictionary<string, object>)table;
		}

		/// <summary>
		/// The key's text in the current language, or the key itself when it has none.
		/// </summary>
		public static string GetTranslateText(string key)
		{
			if (_texts == null)
			{
				string path = SettingDefaultSavePathInfo.m_settingFolderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_otherSettingFileName;
				ChangeLanguage(OtherSetting.Deserialize(path).m_selectedLanguage ?? DEFAULT_LANGUAGE);
			}
			object text;
			return key != null && _texts.TryGetValue(key, out text) ? (string)text : key;
		}
	}
}
