using System.Collections.Generic;
using Fenrivel.Level;

namespace Fenrivel.Enviroment
{
	/// <summary>
	/// One pattern of the pattern pack: the stretches played in order.
	/// </summary>
	public class EnvironmentPatternInfo
	{
		/// <summary>
		/// A stretch: its environment, difficulty level, duration (s), score, trick combo maximum,
		/// turning-block chance (0-100) and the action taken when it ends.
		/// </summary>
		public struct PatternInfoEntry
		{
			public enum EActionTypes
			{
				AT_JUMP,
			}

			public BlockInfo.EBlockCategory m_categoryType;
			public int m_difficultyLevel;
			public int m_duration;
			public int m_score;
			public int m_trickPerformMax;
			public int m_turning;
			public Dictionary<EActionTypes, int> m_actions;
		}

		public List<PatternInfoEntry> m_patternEntryList = new List<PatternInfoEntry>();
	}
}
