// Stand-in for NGUI's TweenPosition (not the real library): tweens the local position of its object.
using UnityEngine;

/// <summary>Tweens transform.localPosition from 'from' to 'to'.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	/// <summary>The object's local position.</summary>
	public Vector3 position
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}

	/// <summary>Moves the object from its current local position to pos over duration seconds (reusing or adding the TweenPosition).</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Prepare<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.StartBegun();
		return comp;
	}
}
