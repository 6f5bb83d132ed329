/*
 * Stores the control type, a first-time flag and an always-show-control-screen flag as a JSON
 * file. Deserialize loads them or falls back to defaults, and SaveSettingToLocalStorage writes the
 * three values back to the same path. Clone and CopySetting copy all three plus the path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.Setting
{
	public class InputSetting : ISetting<InputSetting>
	{
		/// <summary>
		/// The defaults are TILTING and first-time true; the control-screen flag stays false here,
		/// and Deserialize sets it to true before reading the file.
		/// </summary>
		private InputSetting(string filePath)
		{
			m_filePath = filePath;
			m_inputType = EInputType.TILTING;
			_isSetInputForFirstTime = true;
		}
		
		public EInputType m_inputType
		{
			get
			{
				return _inputType;
			}
			set
			{
				_inputType = value;
			}
		}
		
		public bool m_alwaysShowControlScreen
		{
			set;
			get;
		}

		public bool m_isSetInputForFirstTime
		{
			get
			{
				return _isSetInputForFirstTime;
			}
			set
			{
				_isSetInputForFirstTime = value;
			}
		}
		
		public InputSetting Clone()
		{
			InputSetting newInstance = new InputSetting(this.m_filePath);
			newInstance.CopySetting(this);
			
			return newInstance;
		}
		
		public void CopySetting(InputSetting other)
		{
			m_inputType = other.m_inputType;
			m_filePath = other.m_filePath;
			m_isSetInputForFirstTime = other.m_isSetInputForFirstTime;
			m_alwaysShowControlScreen = other.m_alwaysShowControlScreen;
		}
		
		public string m_filePath{private set;get;}
		
		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path, this);
		}
		
		public void SaveSettingToLocalStorage()
		{
			UnityEngine.Debug.Log("Save Input Setting to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}
		
		public static void Serialize(string path, InputSetting inputSetting)
		{
			Dictionary<string,object> obj = new Dictionary<string, object> ();
			// Writes the backing fields; the JSON keys differ from the property names (notably
			// IsSetAlwaysShowControlScreen), and Deserialize must use the same keys.
			obj.Add("InputType", (int)inputSetting._inputType);
			obj.Add("IsSetInputForFirstTime", inputSetting._isSetInputForFirstTime);
			obj.Add("IsSetAlwaysShowControlScreen", inputSetting.m_alwaysShowControlScreen);
			
			// FileMode.Create empties any existing file before the write.
			using(FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			using (StreamWriter sw = new StreamWriter(fs))
			{
				sw.WriteLine(JsonWriter.Serialize(obj));
			}
		}
		
		/// <summary>
		/// Missing keys keep their defaults, as do all of them when the file holds no JSON object.
		/// </summary>
		public static InputSetting Deserialize(string path)
		{
			InputSetting inputSetting = new InputSetting(path);
			// A loaded setting defaults the control-screen flag to true, unlike a freshly
			// constructed one, and keeps true when the file or key is absent.
			inputSetting.m_alwaysShowControlScreen = true;
			
			if (!File.Exists(path))
			{
				return inputSetting;
			}
			
			string jsonContent;
			using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			using (StreamReader reader = new StreamReader(fs))
			{
				jsonContent = reader.ReadToEnd();
			}
			
			Dictionary<string, object> jsonObj  = JsonReader.Deserialize(jsonContent) as Dictionary<string, object>;
			if (jsonObj == null)
			{
				return inputSetting;
			}
			
			if(jsonObj.ContainsKey("InputType"))
			{
				// Convert accepts any numeric JSON value, so a stored 1 becomes the enum member
				// with value 1 whether it came back as int, long or double.
				inputSetting._inputType = (EInputType)Convert.ToInt32(jsonObj["InputType"]);
			}
			
			if(jsonObj.ContainsKey("IsSetInputForFirstTime"))
			{
				inputSetting._isSetInputForFirstTime = Convert.ToBoolean(jsonObj["IsSetInputForFirstTime"]);
			}
			
			if(jsonObj.ContainsKey("IsSetAlwaysShowControlScreen"))
			{
				inputSetting.m_alwaysShowControlScreen = Convert.ToBoolean(jsonObj["IsSetAlwaysShowControlScreen"]);
			}
			
			return inputSetting;
		}
		
		private EInputType _inputType;
		private bool _isSetInputForFirstTime;
	}
}
