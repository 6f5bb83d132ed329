// Stand-in for NGUI's TweenScale (not the real library): tweens the local scale of its object.
using UnityEngine;

/// <summary>Tweens transform.localScale from 'from' to 'to'.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>The object's local scale.</summary>
	public Vector3 scale
	{
		get
		{
			return transform.localScale;
		}
		set
		{
			transform.localScale = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
	}

	/// <summary>Scales the object from its current local scale to the given one over duration seconds (reusing or adding the TweenScale).</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Prepare<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.StartBegun();
		return comp;
	}
}
