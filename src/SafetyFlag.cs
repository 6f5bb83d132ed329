namespace Fenrivel
{
	/// <summary>
	/// Levels of the rider's protection, as Player.ESafetyType counts them: from ETYPE_LOW_ON_AIR
	/// (EST_ALL, fast forward or fast start) the rider takes the safe road.
	/// </summary>
	public enum SafetyFlag
	{
		ETYPE_LOW_ON_AIR = 2,
	}
}
