namespace Fenrivel.Objectives
{
	/// <summary>
	/// An objective's goal (distance, nuts or score) and the progress stored toward it.
	/// </summary>
	[System.Serializable]
	public class ObjectiveInfo
	{
		public int m_intValue;
		public int m_intProgressValue;
	}
}
