/*
 * Holds the review prompt state (a remind timestamp and a don't-show-again flag) and stores it as
 * a small JSON object in one file. Instances come only from the static Deserialize, which falls
 * back to defaults when the file is missing, or from Clone. SaveSettingToLocalStorage writes back
 * to the path the instance was loaded from.
 */
using System;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.Setting
{
	public class GameReviewSetting : ISetting<GameReviewSetting>
	{
		private GameReviewSetting(string filePath)
		{
			m_filePath = filePath;
			
			Reset();
		}
		
		public DateTime m_remindTimestamp
		{
			get;
			set;
		}
		
		public bool m_dontShowAgain 
		{
			get;
			set;
		}
		
		/// <summary>
		/// Defaults are DateTime.MinValue and false; Deserialize calls this first, so any key that
		/// is absent or unreadable keeps its default.
		/// </summary>
		private void Reset()
		{
			m_remindTimestamp = DateTime.MinValue;
			m_dontShowAgain = false;
		}
		
		private Dictionary<string, object> Serialize()
		{
			// The timestamp is stored as DateTime.ToString() text under Remind, and Deserialize
			// reads it back with DateTime.TryParse.
			Dictionary<string, object> reviewSettingDict = new Dictionary<string, object>
				{ 
					{ "Remind"  , m_remindTimestamp.ToString() },
					{ "DontShowAgain", m_dontShowAgain }
				};
			return reviewSettingDict;
		}
		
		private void Deserialize(Dictionary<string, object> jsonDict)
		{
			Reset();
			
			DateTime remindTimestamp;
			if(jsonDict.ContainsKey("Remind") && jsonDict["Remind"] is string
			   && DateTime.TryParse((string)jsonDict["Remind"], out remindTimestamp))
			{					
				m_remindTimestamp = remindTimestamp;
			}
			
			// Only a boolean JSON value is taken; any other type leaves the flag false.
			if(jsonDict.ContainsKey("DontShowAgain") && jsonDict["DontShowAgain"] is bool)
			{
				m_dontShowAgain = Convert.ToBoolean(jsonDict["DontShowAgain"]);
			}
		}
		
		private void SaveSettingToLocalStorage(string filePath)
		{
			Serialize(filePath, this);
		}

		public static void Serialize(string filePath, GameReviewSetting reviewSetting)
		{
			Dictionary<string, object> reviewSettingDict = reviewSetting.Serialize();
			
			// FileMode.Create truncates an existing file, so each save replaces the whole content.
			using(FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			using (StreamWriter sw = new StreamWriter(fs))
			{
				sw.WriteLine(JsonWriter.Serialize(reviewSettingDict));
			}
		}

		
		public static GameReviewSetting Deserialize(string filePath)
		{
			GameReviewSetting reviewSetting = new GameReviewSetting(filePath);
			if (!File.Exists(filePath))
			{
				return reviewSetting;
			}
			
			Dictionary<string, object> jsonObj;
			using(FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			using (StreamReader reader = new StreamReader(fs))
			{
				jsonObj = JsonReader.Deserialize(reader.ReadToEnd()) as Dictionary<string, object>;
			}
			
			if (jsonObj != null)
			{
				reviewSetting.Deserialize(jsonObj);
			}
			
			return reviewSetting;
		}
		
		public GameReviewSetting Clone()
		{
			GameReviewSetting newInstance = new GameReviewSetting(m_filePath);
			newInstance.CopySetting(this);
			
			return newInstance;
		}
		
		public void CopySetting(GameReviewSetting other)
		{
			m_remindTimestamp = other.m_remindTimestamp;
			m_dontShowAgain = other.m_dontShowAgain;
			m_filePath = other.m_filePath;
		}
		
		public void SaveSettingToLocalStorage()
		{
			SaveSettingToLocalStorage(m_filePath);
		}
		
		public string m_filePath{private set; get;}
	}
}
