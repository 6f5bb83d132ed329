using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Fenrivel.Events;

namespace Fenrivel
{
	/// <summary>
	/// The difficulty levels of the difficulty file and the level in play. The file is a table of
	/// Row/Data elements: the first row names the columns (Level, Speed, Duration,
	/// Obstacle_Interval, Elephant_Interval, Elephant_Speed and Score_0 to Score_10, the weights
	/// of the block difficulty scores), every further row is one level. An unknown column, a cell
	/// that is not a number or a repeated level throws.
	/// </summary>
	public class GameDifficultyManager : IGameDifficultyInfo
	{
		private IGameInformation _gameInformation;
		private EventMonoBehavior _parentEventMonoBehavior;
		private Dictionary<int, DifficultyInfo> _difficultyInfos = new Dictionary<int, DifficultyInfo>();
		private DifficultyInfo _currentDifficultyInfo;
		private int _currentDifficultyLevel;
		private float _levelStartPlayedTime;

		/// <summary>
		/// A level of 0 or more played instead of every level set; -1 for none.
		/// </summary>
		public int m_debugDifficultyLevel = -1;

		/// <summary>
		/// While false (during the tutorial) the level in play stays as it is.
		/// </summary>
		public bool m_enableUpdateDifficultyInfo { get; set; }

		public GameDifficultyManager(IGameInformation gameInformation, EventMonoBehavior parentEventMonoBehavior)
		{
			_gameInformation = gameInformation;
			_parentEventMonoBehavior = parentEventMonoBehavior;
			m_enableUpdateDifficultyInfo = true;
		}

		#region IGameDifficultyInfo
		/// <summary>
		/// Setting a level starts it; NEW_DIFFICULTY_LEVEL is sent when it differs from the last.
		/// </summary>
		public int m_currentDifficultyLevel
		{
			get { return _currentDifficultyLevel; }
			set
			{
				if(m_enableUpdateDifficultyInfo)
				{
					int lastLevel = _currentDifficultyLevel;
					StartLevel(value);
					if(lastLevel != _currentDifficultyLevel)
					{
						_parentEventMonoBehavior.SendEvent(EMTBEventType.NEW_DIFFICULTY_LEVEL);
					}
				}
			}
		}

		public Dictionary<EDifficultyScore, int> m_currentDifficultyScoreChanceMap
		{
			get { return _currentDifficultyInfo.m_difficultyMap; }
		}

		public float m_currentBikeSpeed
		{
			get { return _currentDifficultyInfo.m_speed; }
		}

		public float m_currentTimeDurationForNextObstacle
		{
			get { return _currentDifficultyInfo.m_obstacleInterval; }
		}

		public float m_timeLeftBeforeNextLevel
		{
			get { return _currentDifficultyInfo.m_duration - (_gameInformation.m_playedTime - _levelStartPlayedTime); }
		}
		#endregion

		public float m_currentElephantSpeed
		{
			get { return _currentDifficultyInfo.m_elephantSpeed; }
		}

		public float m_currentElephantInterval
		{
			get { return _currentDifficultyInfo.m_elephantInterval; }
		}

		/// <summary>
		/// Throws KeyNotFoundException for a level the file does not have.
		/// </summary>
		public DifficultyInfo GetDifficultyInfo(int level)
		{
			return _difficultyInfos[level];
		}

		public void Reset()
		{
			StartLevel(0);
		}

		public void LoadXML(string fileName)
		{
			TextAsset textAsset = Resources.Load("XML/" + fileName) as TextAsset;
			XmlTextReader reader = new XmlTextReader(new StringReader(textAsset.text));
			List<string> columns = new List<string>();
			DifficultyInfo difficultyInfo = null;
			string curXmlTag = string.Empty;
			int rowCount = -1;
			int columnCount = 0;

			_difficultyInfos.Clear();
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element)
				{
					curXmlTag = reader.Name;
					if(curXmlTag == "Row")
					{
						rowCount++;
						columnCount = 0;
						difficultyInfo = new DifficultyInfo();
					}
				}
				else if(reader.NodeType == XmlNodeType.Text && curXmlTag == "Data")
				{
					if(rowCount == 0)
					{
						columns.Add(reader.Value.Trim());
					}
					else
					{
						SetColumnValue(difficultyInfo, columns[columnCount], reader.Value.Trim());
					}
					columnCount++;
				}
				else if(reader.NodeType == XmlNodeType.EndElement && reader.Name == "Row" && rowCount > 0)
				{
					_difficultyInfos.Add(difficultyInfo.m_level, difficultyInfo);
				}
			}
		}

		void SetColumnValue(DifficultyInfo difficultyInfo, string column, string value)
		{
			float number = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
			switch(column)
			{
			case "Level":
				difficultyInfo.m_level = int.Parse(value, CultureInfo.InvariantCulture);
				break;
			case "Speed":
				difficultyInfo.m_speed = number;
				break;
			case "Duration":
				difficultyInfo.m_duration = number;
				break;
			case "Obstacle_Interval":
				difficultyInfo.m_obstacleInterval = number;
				break;
			case "Elephant_Interval":
				difficultyInfo.m_elephantInterval = number;
				break;
			case "Elephant_Speed":
				difficultyInfo.m_elephantSpeed = number;
				break;
			default:
				if(!column.StartsWith("Score_"))
				{
					throw new FormatException("Unknown difficulty column: " + column);
				}
				EDifficultyScore score = (EDifficultyScore)Enum.Parse(typeof(EDifficultyScore), column, true);
				difficultyInfo.m_difficultyMap.Add(score, int.Parse(value, CultureInfo.InvariantCulture));
				break;
			}
		}

		void StartLevel(int level)
		{
			_currentDifficultyLevel = (m_debugDifficultyLevel >= 0) ? m_debugDifficultyLevel : level;
			_currentDifficultyInfo = GetDifficultyInfo(_currentDifficultyLevel);
			_levelStartPlayedTime = _gameInformation.m_playedTime;
		}
	}
}
