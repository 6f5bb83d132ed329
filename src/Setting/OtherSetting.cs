/*
 * Holds assorted player preferences and stores them as one JSON object in a file. Instances come
 * only from Deserialize, which starts from the constructor defaults and overrides each key found
 * in the file, and from Clone. SaveSettingToLocalStorage writes them back through Serialize. The
 * file path and play count are copied by CopySetting but are not among the saved keys.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System.IO;

namespace Fenrivel.Setting {
	public class OtherSetting : ISetting<OtherSetting> {
		/// <summary>
		/// Raised only when m_enableAnalytics actually changes value.
		/// </summary>
		public event System.Action<bool> me_onEnableAnalytics;
		
		private bool _enableAnalytics;
		
		public bool m_showFBLoginPanel { get; set;} 
		public string m_filePath { get; private set; }
		public string m_selectedLanguage { get; set; }
		public bool m_showAnalyticsPermissionPanel { get; set; }
		public bool m_everyplayEnabled { get; set; } 
		public bool m_advanceTrickMode { get; set; } 
		public int m_playCount { get; set; }
		public bool m_enableAnalytics {
			get { return _enableAnalytics; }
			set {
				if (_enableAnalytics != value) {
					_enableAnalytics = value;
					if (me_onEnableAnalytics != null) {
						me_onEnableAnalytics(_enableAnalytics);	
					}
				}
			}
		}
		/// <summary>
		/// Defaults for a missing file or key: both panels shown and m_everyplayEnabled off; trick
		/// mode and analytics false, language null, play count 0.
		/// </summary>
		private OtherSetting(string filePath) {
			m_showFBLoginPanel = true;
			m_filePath = filePath;
			m_showAnalyticsPermissionPanel = true;
			m_everyplayEnabled = false;
		}
		
		public void SaveSettingToLocalStorage() {
			Debug.Log("Save other setting (facebook, etc.) to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}

        private void SaveSettingToLocalStorage(string path) {
            Serialize(path, this);
        }

		/// <summary>
		/// Copies the file path and every setting value from the given instance.
		/// </summary>
		public void CopySetting(OtherSetting setting) {
			m_filePath = setting.m_filePath;
			m_showFBLoginPanel = setting.m_showFBLoginPanel;
			m_selectedLanguage = setting.m_selectedLanguage;
			m_showAnalyticsPermissionPanel = setting.m_showAnalyticsPermissionPanel;
			m_everyplayEnabled = setting.m_everyplayEnabled;
			m_advanceTrickMode = setting.m_advanceTrickMode;
			m_playCount = setting.m_playCount;
			// Assigned through the property, so the target raises me_onEnableAnalytics if the
			// value differs.
			m_enableAnalytics = setting.m_enableAnalytics;
		}
		
		public OtherSetting Clone() {
			// The path is passed in here and then copied again by CopySetting.
			OtherSetting otherSetting = new OtherSetting(m_filePath);
			otherSetting.CopySetting(this);
			
			return otherSetting;
		}
		
		public static OtherSetting Deserialize(string path) {
			OtherSetting otherSetting = new OtherSetting(path);
			// A missing file yields the defaults.
			if (!File.Exists(path)) {
				return otherSetting;
			}
			
			Dictionary<string, object> inData = null;
			
			using (FileStream fs = new FileStream(path, FileMode.Open)) {
				using (StreamReader reader = new StreamReader(fs)) {
					inData = JsonReader.Deserialize(reader.ReadToEnd()) as Dictionary<string, object>;
				}
			}
			
			// Values are cast directly, so each key that is present must hold the matching JSON
			// type.
			if (inData.ContainsKey("ShowFBLogin")) {
				otherSetting.m_showFBLoginPanel = (bool) inData["ShowFBLogin"];
			}
			
			if (inData.ContainsKey("Language")) {
				otherSetting.m_selectedLanguage = (string) inData["Language"];
			}
			
			if (inData.ContainsKey("ShowAnalyticsPermission")) {
				otherSetting.m_showAnalyticsPermissionPanel = (bool) inData ["ShowAnalyticsPermission"];
			}
			
			if (inData.ContainsKey ("EnableAnalytics")) {
				// Set on a fresh instance, so no listener can be attached yet and the event goes
				// unheard.
				otherSetting.m_enableAnalytics = (bool) inData ["EnableAnalytics"];
			}
			
			if (inData.ContainsKey ("EnableEveryplay")) {
				otherSetting.m_everyplayEnabled = (bool) inData ["EnableEveryplay"];
			}

			if (inData.ContainsKey ("AdvanceTrickMode")) {
				otherSetting.m_advanceTrickMode = (bool) inData ["AdvanceTrickMode"];
			}
			
			return otherSetting;
		}
		
		public static void Serialize(string path, OtherSetting otherSetting) {
			Dictionary<string, object> outData = new Dictionary<string, object>();
			outData.Add("ShowFBLogin", otherSetting.m_showFBLoginPanel);
			// A null language is written as JSON null and reads back as null.
			outData.Add("Language", otherSetting.m_selectedLanguage);
			outData.Add("ShowAnalyticsPermission", otherSetting.m_showAnalyticsPermissionPanel);
			outData.Add("EnableAnalytics", otherSetting.m_enableAnalytics);
			outData.Add("EnableEveryplay", otherSetting.m_everyplayEnabled);
			outData.Add ("AdvanceTrickMode", otherSetting.m_advanceTrickMode);

			// FileMode.Create replaces any earlier file, so each save rewrites the whole object.
			using (FileStream fs = new FileStream(path, FileMode.Create)) {
				using (StreamWriter writer = new StreamWriter(fs)) {
					writer.WriteLine(JsonWriter.Serialize(outData));
				}
			}
		}
	}
}
