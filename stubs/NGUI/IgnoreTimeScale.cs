// Stand-in for NGUI's IgnoreTimeScale (not the real library): a behaviour that measures real (unscaled) time between its own updates.
using UnityEngine;

/// <summary>
/// Base for behaviours that must run while the game's time scale is zero. Subclasses call
/// UpdateRealTimeDelta() once per frame; it returns the real seconds since the previous call.
/// </summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mRealTime;
	float mRealTimeDelta;
	bool mTimeStarted;

	/// <summary>Time.realtimeSinceStartup as sampled by the last UpdateRealTimeDelta() call.</summary>
	public float realTime
	{
		get
		{
			return mRealTime;
		}
	}

	/// <summary>Real seconds between the last two UpdateRealTimeDelta() calls (never negative).</summary>
	public float realTimeDelta
	{
		get
		{
			return mRealTimeDelta;
		}
	}

	/// <summary>Enabling restarts the clock, so the first delta after a pause is not the whole pause.</summary>
	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mRealTimeDelta = 0f;
		mRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>Samples Time.realtimeSinceStartup, stores realTime and realTimeDelta, and returns the delta.</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		if (mTimeStarted)
		{
			float delta = now - mRealTime;
			mRealTimeDelta = delta > 0f ? delta : 0f;
		}
		else
		{
			mTimeStarted = true;
			mRealTimeDelta = 0f;
		}
		mRealTime = now;
		return mRealTimeDelta;
	}
}
