/*
 * Declares GameAnalytics enums with explicit numbers. Four of the six start at one, so their zero
 * default names no member. GAPlatform numbers iOS as 1 but GAPlatformSignUp numbers it as 0, so
 * casting one to the other mismatches.
 */
using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Male = 1,
		Female = 2
	}

	public enum GAPlatform
	{
		None = 0,
		iOS = 1,
		Android = 2
	}

	public enum GAPlatformSignUp
	{
		iOS = 0,
		Android = 1
	}

	public enum GAErrorSeverity
	{
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Critical = 5
	}

	public enum GAProgressionStatus
	{
		Start = 1,
		Complete = 2,
		Fail = 3
	}

	public enum GAResourceFlowType
	{
		Source = 1,
		Sink = 2
	}
}
