namespace Fenrivel.Objectives
{
	/// <summary>
	/// An objective measured against its goal: from the run in progress when there is one,
	/// otherwise from the stored progress.
	/// </summary>
	public abstract class ObjectiveBase
	{
		protected IGameInformation _gameInfomation;
		protected ObjectiveInfo _objectiveInfo;

		protected ObjectiveBase(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo)
		{
			_gameInfomation = gameInfomation;
			_objectiveInfo = objectiveInfo;
		}

		/// <summary>
		/// From 0 to 1 (reached).
		/// </summary>
		public abstract float GetProgress();
	}
}
