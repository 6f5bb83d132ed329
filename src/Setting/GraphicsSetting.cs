/*
 * Stores the chosen graphics level, defaulting to MEDIUM, in a JSON file with one GraphicLevel
 * entry. Deserialize is the way in from disk, and Clone and CopySetting copy the level and path
 * between instances. SaveSettingToLocalStorage writes the level back to the path it came from.
 */
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

namespace Fenrivel.Setting
{
	public class GraphicsSetting : ISetting<GraphicsSetting>
	{
		public EGraphicLevel m_currentGraphicLevel;

		/// <summary>
		/// Private, so instances come only from Deserialize or Clone.
		/// </summary>
		private GraphicsSetting(string filePath)
		{
			m_filePath = filePath;
			m_currentGraphicLevel = EGraphicLevel.MEDIUM;
		}
        public string m_filePath { private set; get; }

		public void CopySetting(GraphicsSetting setting)
		{
			m_filePath = setting.m_filePath;
			m_currentGraphicLevel = setting.m_currentGraphicLevel;
		}
		
		public GraphicsSetting Clone()
		{
			GraphicsSetting newInstance = new GraphicsSetting(this.m_filePath);
			newInstance.CopySetting(this);
			
			return newInstance;
		}
		
		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path, this);
		}
		
		public void SaveSettingToLocalStorage()
		{
			Debug.Log("Save graphic setting to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}		
		
		public static void Serialize(string path, GraphicsSetting graphicsSettings)
		{
			Dictionary<string, object> graphicSetting = new Dictionary<string, object> ();
			// The enum is stored as its integer value, which Deserialize casts back.
			graphicSetting.Add ("GraphicLevel", (int)graphicsSettings.m_currentGraphicLevel);
			
			using(FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
			using (StreamWriter sw = new StreamWriter(fs))
			{
				sw.WriteLine(JsonWriter.Serialize(graphicSetting));
			}
		}
		
		/// <summary>
		/// Returns MEDIUM when the file does not exist or holds no JSON object.
		/// </summary>
		public static GraphicsSetting Deserialize(string path)
		{
			GraphicsSetting graphicsSettings = new GraphicsSetting(path);
			
			if (File.Exists(path))
			{
				Dictionary<string, object> jsonObj;
				using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (StreamReader reader = new StreamReader(fs))
				{
					jsonObj = JsonReader.Deserialize(reader.ReadToEnd()) as Dictionary<string, object>;
				}
				
				if (jsonObj != null && jsonObj.ContainsKey("GraphicLevel"))
				{
					// The stored value is unboxed straight to int before the enum cast, so this
					// read needs the JSON reader to yield an int for that number.
					graphicsSettings.m_currentGraphicLevel = (EGraphicLevel)((int)jsonObj ["GraphicLevel"]);
				}
			}
			
			return graphicsSettings;
		}
	}
}
