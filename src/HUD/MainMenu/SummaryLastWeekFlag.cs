/*
 * Decides whether the last-week summary should be shown by comparing the server's current week
 * timestamp with the week and user ID saved at the last play. The constructor loads the saved pair
 * from a JSON file in persistent storage and starts an asynchronous request; its callback records
 * the current week. m_shouldWeShowSummary stays false until login has completed and that request
 * has succeeded. After that it is true when a newer week has begun or a different user is signed
 * in. SetFlagDontLoadSummaryUntilNextWeek writes the current week and user to disk and memory, so
 * the flag stays false until either one changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.AWS;
using Fenrivel.Online;
using System;
using System.IO;
using Fenrivel.Version;
using Fenrivel;
using JsonFx.Json;

namespace Fenrivel.HUD.MainMenu
{
	public class SummaryLastWeekFlag
	{
		private GameOnlineManager _gameOnlineManager;
		private AWSElasticBeanStalk _awsElasticBeanStalk;
		private string _userIDFromLastPlay;
		private DateTime _weeklyTimestampFromLastPlay;
		private DateTime _weeklyTimestamp;
		private bool _finishQueryTimestamp;
		public SummaryLastWeekFlag (GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanStalk)
		{
			_gameOnlineManager = gameOnlineManager;
			_awsElasticBeanStalk = awsElasticBeanStalk;
			_finishQueryTimestamp = false;
			LoadFlagFromLastPlay (out _weeklyTimestampFromLastPlay, out _userIDFromLastPlay);
			_awsElasticBeanStalk.API ("/getCurrentWeekTimestamp", OnGetCurrentWeeklyCallback);
		}

		/// <summary>
		/// Examples: if the saved week is earlier than the server week and the user is the same,
		/// the result is true. If the week and user are both the same, it is false. If the week is
		/// the same but the user ID differs, it is true.
		/// </summary>
		public bool m_shouldWeShowSummary{
			get{
				return _gameOnlineManager.m_logInCompleted &&
				_finishQueryTimestamp &&
				(_weeklyTimestamp > _weeklyTimestampFromLastPlay || _userIDFromLastPlay != _gameOnlineManager.m_gameUserID);
			}
		}

		public void SetFlagDontLoadSummaryUntilNextWeek ()
		{
			SaveWeeklyTimestamp();
			_weeklyTimestampFromLastPlay = _weeklyTimestamp;
			_userIDFromLastPlay = _gameOnlineManager.m_gameUserID ;
		}

		private string GetWeeklyTimestampSavePath ()
		{
			// A single file directly under Application.persistentDataPath, not one per user; the
			// saved uid is what tells users apart.
			return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "lastPlayWeekstamp";
		}

		/// <summary>
		/// Unreadable JSON, or a missing or unparsable key, falls back to DateTime.MinValue and an
		/// empty user ID. Any real server week then counts as newer.
		/// </summary>
		private void LoadFlagFromLastPlay(out DateTime dateTime, out string userID)
		{
			string path = GetWeeklyTimestampSavePath();
			if (!File.Exists(path))
			{
				dateTime = DateTime.MinValue;
				userID = string.Empty;
			}
			
			Dictionary<string, object> data = null;
			using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader sr = new StreamReader(fs))
				{
					try
					{
						// Parse errors are swallowed and treated as having no saved data.
						data = JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
					}
					catch
					{
						data = null;
					}
				}
			}

			if (data == null)
			{
				dateTime = DateTime.MinValue;
				userID = string.Empty;
				return;
			}
			
			if (data.ContainsKey("timestamp"))
			{
				string dateTimeString = data["timestamp"] as string;
				if (!DateTime.TryParse(dateTimeString, out dateTime))
				{
					dateTime = DateTime.MinValue;
				}
			}
			else
			{
				dateTime = DateTime.MinValue;
			}

			if (data.ContainsKey ("uid"))
			{
				// A uid stored as a non-string value yields null here rather than an empty string.
				userID = data["uid"] as string;
			}
			else
			{
				userID = string.Empty;
			}
		}

		private void SaveWeeklyTimestamp ()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			// Falls back to the current UTC time when the week query has not succeeded yet.
			if (_finishQueryTimestamp)
			{
				// Writes ISO 8601 UTC text, which LoadFlagFromLastPlay reads back with
				// DateTime.TryParse.
				data.Add("timestamp", _weeklyTimestamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
			}
			else
			{
				data.Add("timestamp", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
			}
			data.Add("uid", _gameOnlineManager.m_gameUserID);
			string json = JsonWriter.Serialize(data);
			string path = GetWeeklyTimestampSavePath();
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fs))
				{
					sw.WriteLine(json);
				}
			}
		}

		private void OnGetCurrentWeeklyCallback (AWSElasticReponse res)
		{
			// On error nothing changes. Because _finishQueryTimestamp is set true only here, the
			// flag then stays false for this instance.
			if (string.IsNullOrEmpty(res.m_error))
			{
				_weeklyTimestamp = DateTime.Parse (res.m_text);
				_finishQueryTimestamp = true;
			}
		}
	}
}
