/*
 * Loads two spreadsheet-style XML assets and steps the player through timed environment entries.
 * LoadXML builds, for each named environment, a weighted map of block categories. LoadPackXML
 * builds difficulty groups, each holding patterns, each an ordered list of entries with duration,
 * score, turning, trick maximum and an optional jump action. The XML must be loaded, and
 * m_startGameLevel set, before Reset is called, because Reset reads an entry of the first pattern
 * of the first group. After that, Update moves to the next entry each time the current entry's
 * duration has run out. When a pattern ends, it switches difficulty group and picks a random
 * pattern, and every entry change sends NEW_ENVIRONMENT through the parent EventMonoBehavior.
 * Tutorial mode stops this timing and puts a tutorial-only environment in place of the current
 * one.
 */
using UnityEngine;
using System;
using Fenrivel.Level;

namespace Fenrivel.Enviroment
{
	public class EnvironmentManager : IEnvironmentManager
	{
		#region ENVIRONMENT INFOS

		/// <summary>
		/// Returned by GetCurrentEnvironmentInfo while tutorial mode is on. The constructor builds
		/// it with a random map holding only TUTORIAL at weight 100.
		/// </summary>
		private EnvironmentInfo _tutorialEnvironmentInfo;

		/// <summary>
		/// Read by UpdateNonGameplayEnviroment to find the category of the block the player is
		/// currently on.
		/// </summary>
		private ILevelInfo _levelInfo;

		// Identifies the column type within level xml
		private enum EEnvironmentColumnType 
		{ 
					/// <summary>
					/// Values are bound to column positions by the header text in LoadXML, so the
					/// columns may appear in any order in the file.
					/// </summary>
					ECT_NAME = 0,
					ECT_FOREST_FLAT,
ECT_FOREST_UPHILL,
ECT_FOREST_DOWNHILL,
ECT_GRASS_FIELD,
ECT_TURTORIAL,
ECT_CAVE,
ECT_CASTLE,
ECT_CASTLE_INDOOR,
ECT_MOUNTAIN_TOP,
ECT_VOCALNO,
		};

		/// <summary>
		/// Map environment column type to column index
		/// </summary>
		private System.Collections.Generic.Dictionary<int, EEnvironmentColumnType>
								_columnEnvironmentInfoLookUp;

		/// <summary>
		/// Use to create correct BlockCategory based on the Environment Type being set
		/// </summary>
		private System.Collections.Generic.Dictionary<BlockInfo.EBlockCategory, EnvironmentInfo>
								_environmentInfoLookUp;
		#endregion

		#region ENVIRONMENT PATTERN STUFF
		/// <summary>
		/// Bound to column positions by header text in row 0 of the pack file. Values under the
		/// "Name" header (ECT_NAME_DUMMY) are matched but not stored.
		/// </summary>
		private enum EEnvironmentPatternColumnType 
		{ 
			ECT_PACK_DIFFICULTY = 0,	
			ECT_PATTERN_NO,
			ECT_ENVIRONMENT_TYPE,
			ECT_TIME,
			ECT_DIFFICULTY,
			ECT_SCORE,
			ECT_NAME_DUMMY,
			ECT_END_ACTION,
			ECT_TIME_SCALE,
			ECT_TURNING,
			ECT_TRICKCOMBOMAX,
		};

		/// <summary>
		/// Not read anywhere; the column order actually used comes from the
		/// header row of the pack XML.
		/// </summary>
		private enum EEnvironmentPatternType
		{
			ECT_PATTERN_NO = 0,
			ECT_ENVIRONMENT_TYPE,
			ECT_TIME,
		};

		/// <summary>
		/// The outer index is the difficulty group, in the order the pack file lists them, and the
		/// inner list holds that group's patterns. Group 0 is the one that Update returns to after
		/// each harder group. The whole list is rebuilt on every LoadPackXML call.
		/// </summary>
		private System.Collections.Generic.List<System.Collections.Generic.List<EnvironmentPatternInfo>> 
								_patternsByDifficulty;

		private int _cachPattrnIndex;

		private readonly int START_GAMEPLAY_PATTERN_INDEX;
		#endregion

		private IGameInformation _gameInformation;

		private bool _tutorialModeOn = false;
		/// <summary>
		/// Outside tutorial mode this is the play time since the last entry change. Inside tutorial
		/// mode it returns the cached value, which does not move, so
		/// m_timeLeftBeforeNextEnvironment stops counting down.
		/// </summary>
		public float m_playedTimeForCurrentEnvironment 
		{
			get {
				float returnTime = 0.0f;
				if(_tutorialModeOn == false)
				{
					returnTime = _gameInformation.m_playedTime - _lastEnvironmentChangedPlaytime;
				}
				else
				{
					returnTime = _cachPlayedTimeForCurrentEnvironment;
				}
				return returnTime;
			}
		}
		/// <summary>
		/// Play time at the last entry change. It is moved by UpdateEnviromentInfo,
		/// OnEnterNewEnvironment, Reset and SetTutorialModeOn(true).
		/// </summary>
		private float _lastEnvironmentChangedPlaytime;

		/// <summary>
		/// Used when we toggle tutorial mode on to save the play time when tutorial mode activated
		/// Because we stop the time during tutorial mode, so when it end, we need to use this a base time
		/// </summary>
		private float _cachPlayedTimeForCurrentEnvironment;

		/// <summary>
		/// This is the entry index inside the current pattern. It is not a difficulty group or
		/// pattern index.
		/// </summary>
		public int m_currentLevelIndex
		{
			get { return _currentEnvironmentPatternEntryIndex; }
		}

		public float m_percentOfTurningBlock
		{
			get { return _currentTurningPercentage; }
		}

		public float m_currentLevelTimeScale
		{
			get { return _currentLevelTimeScale; }
		}

		public int m_currentTrickComboMax
		{
			get { return _currentTrickComboMax; }
		}

		public float m_currentEnvironmentDuration
		{	
			get { return _currentEnvironmentDuration; }
			private set { _currentEnvironmentDuration = value; }
		}

		public int m_startGameLevel 
		{ 
			get; set;
		}

		public int m_currentEnvironmentScore 
		{ 
			get { return _currentEnvironmentScore; }
			private set { _currentEnvironmentScore = value; }
		}
		/// <summary>
		/// Example: duration 30 and 12 seconds elapsed gives 18. It can dip below zero until the
		/// next Update, because the switch needs the elapsed time to be strictly greater than the
		/// duration.
		/// </summary>
		public float m_timeLeftBeforeNextEnvironment
		{
			get { return m_currentEnvironmentDuration - m_playedTimeForCurrentEnvironment; }
		}

		private EventMonoBehavior		_parentEventMonoBehavior;

		private int _lastEnvironmentChangedScore;
		private int _currentPatternDifficulty;
		private int _nextPatternDifficulty;
		/// <summary>
		/// Index into the current difficulty group's pattern list. Reset sets it to 0, and after
		/// that it is only chosen at random when a pattern runs out.
		/// </summary>
		private int _currentRandomPatternIdx;
		private int _currentEnvironmentPatternEntryIndex;
		private float _currentEnvironmentDuration;
		private float _currentLevelTimeScale;
		private float _currentTurningPercentage;
		private int _currentEnvironmentScore;
		private int _currentTrickComboMax;
		private WindGenerator	_windGenerator;

		private Transform		_playerTransform;	// Player transform info


		/// <summary>
		/// Stores the dependencies and builds empty lookups plus the tutorial environment. No XML
		/// is loaded here, so LoadXML, LoadPackXML and Reset must run before Update or any getter
		/// that reads pattern entries.
		/// </summary>
		public EnvironmentManager(IGameInformation gameInfo, ILevelInfo levelInfo, Transform playerTransform, EventMonoBehavior parentEventMonoBehavior)
		{
			_gameInformation = gameInfo;
			_cachPlayedTimeForCurrentEnvironment = 0.0f;

			_levelInfo = levelInfo;
			_windGenerator = new WindGenerator();

			_playerTransform = playerTransform;

			_columnEnvironmentInfoLookUp = new System.Collections.Generic.Dictionary<int, EEnvironmentColumnType>();
			_environmentInfoLookUp = new System.Collections.Generic.Dictionary<BlockInfo.EBlockCategory, EnvironmentInfo>();

			_tutorialModeOn = false;
			_parentEventMonoBehavior = parentEventMonoBehavior;

			_tutorialEnvironmentInfo = new EnvironmentInfo();
			_tutorialEnvironmentInfo.m_environmentCategory = BlockInfo.EBlockCategory.TUTORIAL;
			_tutorialEnvironmentInfo.m_environmentRandomMap.Add(BlockInfo.EBlockCategory.TUTORIAL, 100);
		}

		#region IEnvironmentManager implementation
		/// <summary>
		/// Tracks which block of LoadXML's sheet is being read. Marker cells switch it, and while
		/// it is DST_INVALID, Row elements are not counted.
		/// </summary>
		private enum EDataSectionType
		{
			DST_INVALID = 0,
			DST_ENVIRONMENT,
			DST_ENVIRONMENT_PATTERN
		};

		/// <summary>
		/// Returns the blocking info entry for current environment
		/// </summary>
		/// <returns>The current environment pattern info entry.</returns>
		public void GetCurrentEnvironmentPatternInfoEntry(out EnvironmentPatternInfo.PatternInfoEntry entry)
		{
			// Indexes difficulty group, then pattern, then entry without range checks. It throws
			// if LoadPackXML has not filled those lists or an index is past their end.
			System.Collections.Generic.List<EnvironmentPatternInfo> patternList = _patternsByDifficulty[_currentPatternDifficulty];
			EnvironmentPatternInfo environmentPattern = patternList[_currentRandomPatternIdx];
			entry = environmentPattern.m_patternEntryList[_currentEnvironmentPatternEntryIndex];
		}

		/// <summary>
		/// Returns the environment info for current environment
		/// </summary>
		/// <returns>The current environment info.</returns>
		public EnvironmentInfo GetCurrentEnvironmentInfo()
		{
			// Tutorial mode short-circuits here. Otherwise the current entry's category is looked
			// up in the LoadXML table, and the indexer throws KeyNotFoundException if no
			// environment row had that name.
			if(_tutorialModeOn == true)
			{
				return _tutorialEnvironmentInfo;
			}

			EnvironmentPatternInfo.PatternInfoEntry entry;
			GetCurrentEnvironmentPatternInfoEntry(out entry);

			return _environmentInfoLookUp[entry.m_categoryType];
		}

		private EnvironmentInfo GetEnvironmentInfo(BlockInfo.EBlockCategory blockCategory)
		{
			return _environmentInfoLookUp[blockCategory];
		}

		/// <summary>
		/// Returns the total entries for the current environment
		/// </summary>
		/// <value>The current environment pattern entries count.</value>
		private int _currentPatternEntriesCount 
		{ 
			// Used by UpdateEnviromentInfo to detect that the entry index has run past the current
			// pattern.
			get 
			{
				return GetCurrentEnvironmentPatternInfo().m_patternEntryList.Count;
			}
		}

		/// <summary>
		/// Returns the entry for the current enviroment
		/// </summary>
		/// <returns>The current environment pattern info.</returns>
		public EnvironmentPatternInfo GetCurrentEnvironmentPatternInfo()
		{
			// Only the difficulty index is range-checked here. The pattern index is used as it
			// stands.
			if(_currentPatternDifficulty < _patternsByDifficulty.Count)
			{
				System.Collections.Generic.List<EnvironmentPatternInfo> patternList = 
																_patternsByDifficulty[_currentPatternDifficulty];
				return patternList[_currentRandomPatternIdx];
			}
			else
			{
				
				return null;
			}
		}

		/// <summary>
		/// Both branches run before _tutorialModeOn changes, so the getter in the else branch still
		/// sees the old mode. Coming out of tutorial mode, it returns the cache itself and the
		/// cache is left as it was. Turning the mode on rebases the last change time so that the
		/// elapsed time equals the cache, e.g. play time 50 and cache 8 give 42.
		/// </summary>
		private void SetTutorialModeOn(bool enable)
		{
			if(true == enable)
			{
				// exiting normal mode, enter tutorial mode
				_lastEnvironmentChangedPlaytime = _gameInformation.m_playedTime - _cachPlayedTimeForCurrentEnvironment;
			}
			else
			{
				// exit tutorial mode, enter normal mode
				// need to cache current play time duration for the new entered environment
				_cachPlayedTimeForCurrentEnvironment = m_playedTimeForCurrentEnvironment;
			}

			_tutorialModeOn = enable;
		}

		/// <summary>
		/// Freezes entry timing and registers OnTutorialEnd for TURTORIAL_SUCCESSFUL. Leaving
		/// tutorial mode depends on that event being sent.
		/// </summary>
		public void OnTutorialStart()
		{
			SetTutorialModeOn(true);
			_parentEventMonoBehavior.RegisterCallBackForEvent(new EventMonoBehavior.OnEventWithNoArgument(OnTutorialEnd), 
				                                              Fenrivel.Events.EMTBEventType.TURTORIAL_SUCCESSFUL);
		}

		/// <summary>
		/// The entry index is not changed here, so play resumes on the entry that was current when
		/// the tutorial started. OnEnterNewEnvironment restarts that entry's elapsed time from the
		/// current play time.
		/// </summary>
		public void OnTutorialEnd()
		{
			SetTutorialModeOn(false);
			OnEnterNewEnvironment();
		}

		/// <summary>
		/// Called after every level after every level, reset all the environment information to accurrately 
		/// calculate the duration that player plays in the level.
		/// </summary>
		public void OnEnterNewEnvironment()
		{
			// Rebases the time and score only. Unlike Reset and entry changes, it does not send
			// NEW_ENVIRONMENT.
			_lastEnvironmentChangedPlaytime		  = _gameInformation.m_playedTime;
			_lastEnvironmentChangedScore	      = (int)_gameInformation.m_score;
		}

		/// <summary>
		/// Loads the environment pattern from the pattern XML file
		/// </summary>
		/// <param name="patternFileName">Pattern file name.</param>
		public void LoadPackXML(string patternFileName)
		{
			// Create XML
			var textAsset = Resources.Load(string.Format("XML/{0}", patternFileName)) as TextAsset;
			// Resources.Load returns null when no TextAsset exists at XML/<name> under a Resources
			// folder, and this line then throws.
			System.IO.StringReader stringReader = new System.IO.StringReader(textAsset.text);
			// Nodes are read one at a time. Each Text node is credited to the most recent element
			// name, so only text inside Data elements is used.
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stringReader);

			// Iteration Variable for Nodes in XML
			string curXmlTag = string.Empty;
			// Starts at -1 so that the first Row becomes row 0, the header row.
			int xmlRowCount = -1;
			// Counts only Data cells that contain text, so an empty cell shifts every later value
			// in that row into the wrong column.
			int xmlColumnCount = 0;
			// Row number at which a pack or pattern marker was accepted. It starts at -2, which no
			// row can equal.
			int idxlastValidRowStart = -2;
			string debugRowStr = string.Empty;

			System.Collections.Generic.Dictionary<int, EEnvironmentPatternColumnType> columnEnvironmentPatternInfoLookUp = new System.Collections.Generic.Dictionary<int, EEnvironmentPatternColumnType>();
			_patternsByDifficulty = new System.Collections.Generic.List<System.Collections.Generic.List<EnvironmentPatternInfo>>();

			System.Collections.Generic.List<EnvironmentPatternInfo> patternInfoList = null;
			EnvironmentPatternInfo patternInfo = null;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
				case System.Xml.XmlNodeType.Element:
					curXmlTag = reader.Name;

					if(curXmlTag == "Row")
					{
						debugRowStr = string.Empty;
						xmlColumnCount = 0;
						xmlRowCount++;
					}
					break;
				case System.Xml.XmlNodeType.Text:
					if(curXmlTag == "Data")
					{
						if(xmlRowCount == 0)
						{
							// Column Header
							switch(reader.Value.Trim())
							{
							case "Pack_Difficulty":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_PACK_DIFFICULTY);
								break;
							case "Pattern_No":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_PATTERN_NO);
								break;
							case "Environment_Type":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_ENVIRONMENT_TYPE);
								break;
							case "Time":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_TIME);
								break;
							case "Difficulty":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_DIFFICULTY);
								break;
							case "TrickComboMax":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_TRICKCOMBOMAX);
								break;
							case "Score":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_SCORE);
								break;
							case "Name":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_NAME_DUMMY);
								break;
							case "End_Action":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_END_ACTION);
								break;
							case "Time_Scale":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_TIME_SCALE);
								break;
							case "Turning":
								columnEnvironmentPatternInfoLookUp.Add(xmlColumnCount, EEnvironmentPatternColumnType.ECT_TURNING);
								break;
							default:
								break;
							}
							xmlColumnCount++;
						}
						else if(xmlRowCount > 0)
						{
							{
								// Once a row has started a pack or pattern, its remaining cells
								// are skipped. Marker rows therefore carry no entry data, and the
								// Pack_Difficulty and Pattern_No columns must come before the
								// entry columns.
								if(xmlRowCount == idxlastValidRowStart)
								{
									break;
								}
							}

							// The indexer throws KeyNotFoundException when a column with data has
							// a header that the switch above did not recognise.
							switch(columnEnvironmentPatternInfoLookUp[xmlColumnCount])
							{
							case EEnvironmentPatternColumnType.ECT_PACK_DIFFICULTY:
								// "NONE" means the row does not start a new difficulty group. Any
								// other text starts one, in file order.
								if(reader.Value.Trim() != "NONE")
								{
									idxlastValidRowStart = xmlRowCount;
									patternInfoList = new System.Collections.Generic.List<EnvironmentPatternInfo>();
									_patternsByDifficulty.Add(patternInfoList);
								}

								break;
							case EEnvironmentPatternColumnType.ECT_PATTERN_NO:
								if(reader.Value.Trim() != "NONE")
								{
									idxlastValidRowStart = xmlRowCount;
									// Only "Next" creates a pattern, and it is added to the latest
									// group, so a group row must come before the first pattern
									// row. Other non-NONE text still marks the row without
									// creating anything.
									if(reader.Value.Trim() == "Next")
									{
										patternInfo = new EnvironmentPatternInfo();
										patternInfoList.Add(patternInfo);
									}
								}

								break;
							case EEnvironmentPatternColumnType.ECT_ENVIRONMENT_TYPE:
								debugRowStr += string.Format("{0} , ", reader.Value.Trim());
								
								// Each Environment_Type cell starts a new entry. The m_actions
								// dictionary is created here so that the End_Action column can add
								// to it later in the same row.
								EnvironmentPatternInfo.PatternInfoEntry patternEntry = new EnvironmentPatternInfo.PatternInfoEntry();
								patternEntry.m_actions = new System.Collections.Generic.Dictionary<EnvironmentPatternInfo.PatternInfoEntry.EActionTypes, int>();
								patternEntry.m_categoryType = BlockInfo.GetCatetoryTypeFromString(reader.Value.Trim());
								patternInfo.m_patternEntryList.Add(patternEntry);				
								break;
							case EEnvironmentPatternColumnType.ECT_DIFFICULTY:
								{
									int value = int.Parse(reader.Value.Trim());
									int patternEntriesCount = patternInfo.m_patternEntryList.Count;
									if(patternEntriesCount > 0)
									{
										// The columns below all write into the last entry of the
										// current pattern, so Environment_Type must come first
										// among them. The entry is read, changed and stored back
										// at the same index.
										EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
											patternInfo.m_patternEntryList[patternEntriesCount - 1];
										tempInfo.m_difficultyLevel = value;
										patternInfo.m_patternEntryList[patternEntriesCount - 1] = tempInfo;
									}

									break;
								}
							case EEnvironmentPatternColumnType.ECT_TRICKCOMBOMAX:
								{
									int value = int.Parse(reader.Value.Trim());
									int patternEntriesCount = patternInfo.m_patternEntryList.Count;
									if(patternEntriesCount > 0)
									{
										EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
											patternInfo.m_patternEntryList[patternEntriesCount - 1];
										tempInfo.m_trickPerformMax = value;
										patternInfo.m_patternEntryList[patternEntriesCount - 1] = tempInfo;
									}

									break;
								}
							case EEnvironmentPatternColumnType.ECT_TIME:
								{
				
									// int.Parse throws FormatException on fractional text such as
									// "12.5", so whole numbers are needed.
									int value = int.Parse(reader.Value.Trim());
									int patternEntriesCount = patternInfo.m_patternEntryList.Count;
									if(patternEntriesCount > 0)
									{
										EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
											patternInfo.m_patternEntryList[patternEntriesCount - 1];
										tempInfo.m_duration = value;
										patternInfo.m_patternEntryList[patternEntriesCount - 1] = tempInfo;
									}
									break;
								}
							case EEnvironmentPatternColumnType.ECT_SCORE:
								{
									int value = int.Parse(reader.Value.Trim());
									int patternEntriesCount = patternInfo.m_patternEntryList.Count;
									if(patternEntriesCount > 0)
									{
										EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
											patternInfo.m_patternEntryList[patternEntriesCount - 1];
										tempInfo.m_score = value;
										patternInfo.m_patternEntryList[patternEntriesCount - 1] = tempInfo;
									}
									break;
								}
							case EEnvironmentPatternColumnType.ECT_END_ACTION:
								{
									string value = reader.Value.Trim();
									char[] delimiterChars = {' '};
									// Example: "Jump 3" splits into ["Jump","3"] and stores
									// AT_JUMP → 3, so when this entry ends Update goes to entry 3
									// instead of the next one. A bare "Jump" has no second part
									// and throws here.
									string[] splitStrings = value.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

									if(splitStrings.Length > 0 && splitStrings[0] == "Jump")
									{
										int patternEntriesCount = patternInfo.m_patternEntryList.Count;
										if(patternEntriesCount > 0)
										{
											EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
												patternInfo.m_patternEntryList[patternEntriesCount - 1];

											int iValue = int.Parse(splitStrings[1]);
											tempInfo.m_actions.Add(EnvironmentPatternInfo.PatternInfoEntry.EActionTypes.AT_JUMP, 
											                       iValue);
										}
									}
									break;
								}
							case EEnvironmentPatternColumnType.ECT_TIME_SCALE:							
								{
									break;
								}
							case EEnvironmentPatternColumnType.ECT_TURNING:
								{
									// Stored as an int and exposed as the float
									// m_percentOfTurningBlock.
									int value = int.Parse(reader.Value.Trim());
									int patternEntriesCount = patternInfo.m_patternEntryList.Count;
									if(patternEntriesCount > 0)
									{
										EnvironmentPatternInfo.PatternInfoEntry tempInfo = 
											patternInfo.m_patternEntryList[patternEntriesCount - 1];
										tempInfo.m_turning = value;
										patternInfo.m_patternEntryList[patternEntriesCount - 1] = tempInfo;
									}
									break;
								}
							default:
								break;
							}
							xmlColumnCount++;
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Loads the environment XML.
		/// </summary>
		/// <param name="fileName">File name.</param>
		public void LoadXML(string fileName)
		{

			// Create XML
			var textAsset = Resources.Load("XML/" + fileName) as TextAsset;
			// Same null behaviour as in LoadPackXML when the asset is missing.
			System.IO.StringReader stringReader = new System.IO.StringReader(textAsset.text);
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stringReader);

					// Iteration Variable for Nodes in XML
			string curXmlTag = string.Empty;
			// After a Start marker resets this to -2, the marker's own row is the next to be
			// counted. The next Row after that becomes -1, the header row, and data rows follow
			// from 0.
			int xmlRowCount = -2;
			int xmlColumnCount = 0;
			EDataSectionType curDataSection = EDataSectionType.DST_INVALID;

			EnvironmentInfo curEnvironmentInfo = null;
			EnvironmentPatternInfo curEnvironmentPatternInfo = null;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
				case System.Xml.XmlNodeType.Element:
					curXmlTag = reader.Name;

					if( curDataSection != EDataSectionType.DST_INVALID && curXmlTag == "Row")
					{
						xmlColumnCount = 0;
						xmlRowCount++;
					}
					break;
				case System.Xml.XmlNodeType.Text:

					// Marker text is compared without Trim, unlike data values, so surrounding
					// whitespace stops a marker from being recognised.
					if(reader.Value == "EndEnvironmentData" || reader.Value == "EndEnvironmentPattern")
					{
						curDataSection = EDataSectionType.DST_INVALID;
						xmlColumnCount = 0;
					}
					else if(reader.Value == "StartEnvironmentData")
					{
						xmlRowCount = -2;
						curDataSection = EDataSectionType.DST_ENVIRONMENT;
					}
					else if(reader.Value == "StartEnvironmentPattern")
					{
						xmlRowCount = -2;
						curDataSection = EDataSectionType.DST_ENVIRONMENT_PATTERN;
					}

					// Row -1 is the header row. Only the environment section registers columns,
					// but every header cell still advances the column count.
					if(xmlRowCount == -1)
					{
						if(curXmlTag == "Data")
						{
							// Column Header
							if(curDataSection == EDataSectionType.DST_ENVIRONMENT)
							{
								switch(reader.Value.Trim())
								{
									case "Name":
										// _columnEnvironmentInfoLookUp is a field that is never
										// cleared, so a second LoadXML call adds the same keys
										// again and Add throws ArgumentException.
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_NAME);
										break;
									case "Forest_Flat":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_FOREST_FLAT);
										break;
									case "Forest_UpHill":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_FOREST_UPHILL);
										break;
									case "Forest_DownHill":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_FOREST_DOWNHILL);
										break;
									case "Grass_Field":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_GRASS_FIELD);
										break;
									case "Cave":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_CAVE);
										break;
									case "Castle":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_CASTLE);
										break;
									case "Castle_Indoor":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_CASTLE_INDOOR);
										break;
									case "Mountain_Top":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_MOUNTAIN_TOP);
										break;
									case "Volcano":
										_columnEnvironmentInfoLookUp.Add(xmlColumnCount, EEnvironmentColumnType.ECT_VOCALNO);
										break;
							default:
								break;
								}
							}
							xmlColumnCount++;
						}
					}
					else if(xmlRowCount >= 0 && curXmlTag == "Data")
					{
						if(curDataSection == EDataSectionType.DST_ENVIRONMENT)
						{
							// Data rows of the pattern section only advance the column count;
							// patterns themselves come from LoadPackXML.
							switch(_columnEnvironmentInfoLookUp[xmlColumnCount])
							{
							case EEnvironmentColumnType.ECT_NAME:
								{
									curEnvironmentInfo 
												= new EnvironmentInfo();
									// The Name cell creates the row's environment, so the Name
									// column must come before the weight columns. Duplicate names
									// throw on Add.
									curEnvironmentInfo.m_environmentCategory 
												= Fenrivel.Level.BlockInfo.GetCatetoryTypeFromString(reader.Value.Trim());
									// Add to lookup with the BlockCategory as Key
									_environmentInfoLookUp.Add(curEnvironmentInfo.m_environmentCategory, 
																		curEnvironmentInfo);
									break;
								}

						  	case EEnvironmentColumnType.ECT_FOREST_FLAT:
								{
		
									int value = int.Parse(reader.Value.Trim());
									// Zero or negative weights are left out of the map. Example:
									// Forest_Flat 60 and Cave 0 give a map holding only
									// FOREST_FLAT → 60.
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.FOREST_FLAT, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_FOREST_UPHILL:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.FOREST_UPHILL, value);
									}
									break;
								}
							case EEnvironmentColumnType.ECT_FOREST_DOWNHILL:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.FOREST_DOWNHILL, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_GRASS_FIELD:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										// The Grass_Field column feeds the GRASS_FIELD_ELEPHANT
										// category.
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_CAVE:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.CAVE, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_CASTLE:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.CASTLE, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_CASTLE_INDOOR:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.CASTLE_INDOOR, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_MOUNTAIN_TOP:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.MOUNTAIN_TOP, value);
									}
									break;
								}

							case EEnvironmentColumnType.ECT_VOCALNO:
								{
									int value = int.Parse(reader.Value.Trim());
									if(value > 0)
									{
										curEnvironmentInfo.AddNewEnvironmentInfo(Fenrivel.Level.BlockInfo.EBlockCategory.VOLCANO, value);
									}
									break;
								}
							default:
								break;
							}
							xmlColumnCount++;
						}
						else if(curDataSection == EDataSectionType.DST_ENVIRONMENT_PATTERN)
						{							
							xmlColumnCount++;
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Starts at group 0, pattern 0, entry m_startGameLevel; e.g. a value of 2 selects the
		/// third entry. It copies that entry's values, sets the time scale to 1, leaves tutorial
		/// mode and sends NEW_ENVIRONMENT.
		/// </summary>
		public void Reset()
		{
			_lastEnvironmentChangedPlaytime = 0.0f;
			_lastEnvironmentChangedScore	  = 0;
			_currentPatternDifficulty = 0;
			_nextPatternDifficulty = 0;

			// m_startGameLevel is used as an entry index inside pack 0, pattern 0.
			_currentRandomPatternIdx = 0;
			_currentEnvironmentPatternEntryIndex = m_startGameLevel;

			EnvironmentPatternInfo.PatternInfoEntry entry;
			GetCurrentEnvironmentPatternInfoEntry(out entry);

			_currentEnvironmentDuration = entry.m_duration;
			_currentLevelTimeScale = 1.0f;
			_currentTurningPercentage = entry.m_turning;
			_currentEnvironmentScore = entry.m_score;
			_currentTrickComboMax = entry.m_trickPerformMax;
			_cachPlayedTimeForCurrentEnvironment = 0.0f;

			SetTutorialModeOn(false);

			OnNewEnvironment();
		}

		private void UpdateNonGameplayEnviroment()
		{
			// Runs on every Update. Wind is started with fixed arguments while the player's block
			// is GRASS_FIELD_ELEPHANT and stopped on any other block.
			InstanceBlockInfo blockInfo = _levelInfo.m_currentInstantBlockInfo;
			if(blockInfo.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
			{
				_windGenerator.StartWind(_playerTransform, 0.325f, 4.0f, 30.0f, 40.0f);
			}
			else
			{
				_windGenerator.StopWind();
			}
		}

		/// <summary>
		/// Updates the enviroment info.
		/// </summary>
		private void UpdateEnviromentInfo()
		{
			// Nothing advances while tutorial mode is on.
			if(_tutorialModeOn == false)
			{
				float tElapsedTime = _gameInformation.m_playedTime - _lastEnvironmentChangedPlaytime;
				// Example: duration 20 with the last change at 100 advances at the first Update
				// after 120. The new entry's timer then starts at that Update's play time, so any
				// overshoot is dropped.
				if (tElapsedTime > m_currentEnvironmentDuration) 
				{
					EnvironmentPatternInfo.PatternInfoEntry curEntry;
					GetCurrentEnvironmentPatternInfoEntry(out curEntry);

					_lastEnvironmentChangedPlaytime = _gameInformation.m_playedTime;

					bool bJumpEntryFlag = false;
					int tempCurEnvironmentPatternEntryIndex = _currentEnvironmentPatternEntryIndex;
					
					// Dictionary keys are unique, so at most one jump target applies and it
					// replaces the normal +1 step.
					foreach(System.Collections.Generic.KeyValuePair<EnvironmentPatternInfo.PatternInfoEntry.EActionTypes, int> e in curEntry.m_actions)
					{
						if(EnvironmentPatternInfo.PatternInfoEntry.EActionTypes.AT_JUMP == e.Key)
						{
							_currentEnvironmentPatternEntryIndex = e.Value;
							bJumpEntryFlag = true;
						}
					}
					
					if(false == bJumpEntryFlag)
					{
						_currentEnvironmentPatternEntryIndex++;
					}			

					// Example: with 5 entries, stepping to index 5 or jumping to 7 ends the
					// pattern.
					if(_currentEnvironmentPatternEntryIndex >= _currentPatternEntriesCount)
					{
						// Leaving group 0 moves to the next harder group, capped at the last
						// group; leaving any other group returns to 0. With 3 groups the order is
						// 0,1,0,2,0,2,… With a single group, play stays in group 0 but the time
						// scale still rises.
						if(_currentPatternDifficulty == 0)
						{
							_nextPatternDifficulty++;

							if(_nextPatternDifficulty >= _patternsByDifficulty.Count)
							{
								_nextPatternDifficulty = 
									_patternsByDifficulty.Count - 1;
							}

							_currentPatternDifficulty = _nextPatternDifficulty;
							// Rises by 0.05 each time a group-0 pattern ends, capped at 1.4, so it
							// reaches the cap after 8 such ends.
							_currentLevelTimeScale += 0.05f;
							_currentLevelTimeScale = Mathf.Min(_currentLevelTimeScale, 1.4f);
						}
						else
						{
							_currentPatternDifficulty = 0;
						}

						// Random.Range with int arguments excludes the upper bound, so each group
						// needs at least one pattern for the index to be valid.
						_currentRandomPatternIdx = 
							UnityEngine.Random.Range(0, _patternsByDifficulty[_currentPatternDifficulty].Count);
		
						// A new pattern always starts at entry 0, not at m_startGameLevel.
						_currentEnvironmentPatternEntryIndex = 0;					
					}
					
					EnvironmentPatternInfo.PatternInfoEntry nextEntry;
					GetCurrentEnvironmentPatternInfoEntry(out nextEntry);

					// The time scale is not read from the entry; it only changes when group 0
					// ends.
					_currentEnvironmentDuration = nextEntry.m_duration;
					_currentEnvironmentScore = nextEntry.m_score;
					_currentTurningPercentage = nextEntry.m_turning;
					_currentTrickComboMax = nextEntry.m_trickPerformMax;
					
					EnvironmentPatternInfo.PatternInfoEntry nextEntry2;
					EnvironmentPatternInfo curEnvironmentPatternInfo = GetCurrentEnvironmentPatternInfo();

					if(curEnvironmentPatternInfo != null)
					{
						nextEntry2 = curEnvironmentPatternInfo.m_patternEntryList[_currentEnvironmentPatternEntryIndex];
					}

					// Sent for every entry change, including changes within the same pattern.
					OnNewEnvironment();
				}
			}
		}

		/// <summary>
		/// The entry is advanced first, then wind is chosen from the current block, then the wind
		/// generator is stepped.
		/// </summary>
		public void Update()
		{
			UpdateEnviromentInfo();
			UpdateNonGameplayEnviroment();
			_windGenerator.Update();
		}
		#endregion

		#region Event

		/// <summary>
		/// Called when a new environment is generated
		/// </summary>
		private void OnNewEnvironment()
		{
			// Sent from Reset and UpdateEnviromentInfo only.
			_parentEventMonoBehavior.SendEvent(Events.EMTBEventType.NEW_ENVIRONMENT);
		}

		#endregion

		/// <summary>
		/// Logs each environment's category followed by its block-category weights, for debugging.
		/// </summary>
		private void PrintEnvironmentInformation()
		{
			Debug.Log("------------ Environment Info Lookup ------------");
			foreach(System.Collections.Generic.KeyValuePair<BlockInfo.EBlockCategory, EnvironmentInfo> keyValuePair in _environmentInfoLookUp)
			{
				Debug.Log("************Key = " + keyValuePair.Key);
				EnvironmentInfo curEnvironmentInfo = keyValuePair.Value as EnvironmentInfo;
				foreach(System.Collections.Generic.KeyValuePair<BlockInfo.EBlockCategory, int> kp in curEnvironmentInfo.m_environmentRandomMap)
				{
					Debug.Log("                " + kp.Key + " Value = " + kp.Value);
				}
			}
		}

		/// <summary>
		/// This class is not a MonoBehaviour, so the owner must forward OnDrawGizmos and OnGUI
		/// calls to reach the wind generator.
		/// </summary>
		public void OnDrawGizmos()
		{
			if(_windGenerator != null)
			{
				_windGenerator.OnDrawGizmos();
			}
		}

		public void OnGUI()
		{
			if(_windGenerator != null)
			{
				_windGenerator.OnGUI();
			}
		}
	}
}
