// Stand-in for NGUI's UITweener (not the real library): a behaviour that moves a tween factor from 0 to 1 over its duration in Update and lets subclasses apply it.
using UnityEngine;

/// <summary>
/// Base of the Tween* components. While enabled it advances a factor by (real or game) time over
/// duration after an initial delay, eases it with method and then animationCurve, and hands it
/// to the subclass (from at 0, to at 1). Style Once stops at the end, disables the component and
/// calls onFinished (and eventReceiver.callWhenFinished); Loop starts over; PingPong turns around.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	/// <summary>Easing applied to the factor before animationCurve.</summary>
	public Method method = Method.Linear;

	/// <summary>What happens at the end of the duration.</summary>
	public Style style = Style.Once;

	/// <summary>Maps the eased factor (0..1) to the value used between from and to; may overshoot.</summary>
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	/// <summary>When true (the default) the tween runs on Time.unscaledDeltaTime, so it plays while the game is paused.</summary>
	public bool ignoreTimeScale = true;

	/// <summary>Seconds to wait after starting before the factor moves.</summary>
	public float delay = 0f;

	/// <summary>Seconds for the factor to go from 0 to 1; 0 or less jumps to the end.</summary>
	public float duration = 1f;

	/// <summary>Object that receives the callWhenFinished message when a Once tween ends.</summary>
	public GameObject eventReceiver;

	/// <summary>Name of the message sent to eventReceiver (with this tween) when a Once tween ends.</summary>
	public string callWhenFinished;

	/// <summary>Called with this tween when a Once tween ends.</summary>
	public OnFinished onFinished;

	float mFactor = 0f;
	float mDirection = 1f;
	bool mStarted = false;
	float mDelayLeft = 0f;

	/// <summary>Current position of the tween, 0 (from) to 1 (to), before easing.</summary>
	public float tweenFactor
	{
		get
		{
			return mFactor;
		}
	}

	/// <summary>Starts playing forward (towards to) or backward (towards from) from the current factor, and enables the component.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Rewinds to the start (factor 0, the from value), applies it, and makes the delay count again.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = 0f;
		Sample(mFactor, false);
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delta < 0f)
		{
			delta = 0f;
		}

		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
			{
				return;
			}
			// The part of this frame left after the delay still moves the tween.
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		if (duration > 0f)
		{
			mFactor += mDirection * delta / duration;
		}
		else
		{
			mFactor = mDirection > 0f ? 2f : -1f;
		}

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
		{
			bool reachedEnd = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
			if (!reachedEnd)
			{
				Sample(mFactor, false);
				return;
			}
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			if (onFinished != null)
			{
				onFinished(this);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}

			// A callback may have rewound or turned the tween around to play again; only a tween
			// still resting at the end of its direction stops.
			if ((mFactor >= 1f && mDirection > 0f) || (mFactor <= 0f && mDirection < 0f))
			{
				enabled = false;
			}
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Eases the factor and hands the result to OnUpdate.</summary>
	protected void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		val = Ease(method, val);
		if (animationCurve != null)
		{
			val = animationCurve.Evaluate(val);
		}
		OnUpdate(val, isFinished);
	}

	static float Ease(Method method, float val)
	{
		const float pi = 3.14159265358979f;
		switch (method)
		{
			case Method.EaseIn:
				return 1f - Mathf.Cos(val * pi * 0.5f);
			case Method.EaseOut:
				return Mathf.Sin(val * pi * 0.5f);
			case Method.EaseInOut:
				return val - Mathf.Sin(val * 2f * pi) / (2f * pi);
			case Method.BounceIn:
				return 1f - Bounce(1f - val);
			case Method.BounceOut:
				return Bounce(val);
			default:
				return val;
		}
	}

	/// <summary>A ball dropped at 0 that lands at 1 and bounces three times, losing height each time.</summary>
	static float Bounce(float val)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (val < 1f / d)
		{
			return n * val * val;
		}
		if (val < 2f / d)
		{
			val -= 1.5f / d;
			return n * val * val + 0.75f;
		}
		if (val < 2.5f / d)
		{
			val -= 2.25f / d;
			return n * val * val + 0.9375f;
		}
		val -= 2.625f / d;
		return n * val * val + 0.984375f;
	}

	/// <summary>Applies the eased factor: 0 is from, 1 is to (values outside 0..1 overshoot).</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Shared part of the static Begin helpers: reuses (or adds) the T on the object and sets it to
	/// play forward from factor 0 over the duration. The caller sets from and to, then calls Start.
	/// </summary>
	internal static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mStarted = false;
		comp.mDelayLeft = 0f;
		return comp;
	}

	/// <summary>Second half of Begin: a positive duration enables the tween; otherwise the end value is applied at once and the tween stays disabled (no callbacks).</summary>
	internal void StartBegun()
	{
		if (duration <= 0f)
		{
			mFactor = 1f;
			Sample(1f, true);
			enabled = false;
		}
		else
		{
			enabled = true;
		}
	}
}
