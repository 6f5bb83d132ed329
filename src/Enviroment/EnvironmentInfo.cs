using System.Collections.Generic;
using Fenrivel.Level;

namespace Fenrivel.Enviroment
{
	/// <summary>
	/// One environment of the environment file: the block categories it is built of, each with
	/// its weight in the random choice.
	/// </summary>
	public class EnvironmentInfo
	{
		public BlockInfo.EBlockCategory m_environmentCategory = BlockInfo.EBlockCategory.INVALID;
		public Dictionary<BlockInfo.EBlockCategory, int> m_environmentRandomMap;

		public EnvironmentInfo()
		{
			m_environmentRandomMap = new Dictionary<BlockInfo.EBlockCategory, int>();
		}

		public void AddNewEnvironmentInfo(BlockInfo.EBlockCategory blockCategory, int weight)
		{
			m_environmentRandomMap.Add(blockCategory, weight);
		}
	}
}
