// Stand-in for NGUI's TweenAlpha (not the real library): tweens the alpha of the panel or widget on its object.
using UnityEngine;

/// <summary>
/// Tweens alpha from 'from' to 'to'. The target is the UIPanel on this object if there is one,
/// else the UIWidget on this object, else the first UIWidget below it.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIPanel mPanel;
	UIWidget mWidget;
	float mOwnAlpha = 1f;

	/// <summary>The target's current alpha (kept by the tween itself when there is no target).</summary>
	public float alpha
	{
		get
		{
			FindTarget();
			if (mPanel != null)
			{
				return mPanel.alpha;
			}
			if (mWidget != null)
			{
				return mWidget.alpha;
			}
			return mOwnAlpha;
		}
		set
		{
			FindTarget();
			if (mPanel != null)
			{
				mPanel.alpha = value;
			}
			else if (mWidget != null)
			{
				mWidget.alpha = value;
			}
			else
			{
				mOwnAlpha = value;
			}
		}
	}

	void FindTarget()
	{
		if (mPanel != null && mPanel.gameObject == gameObject)
		{
			return;
		}
		if (mWidget != null && mWidget.gameObject == gameObject)
		{
			return;
		}
		mPanel = GetComponent<UIPanel>();
		mWidget = null;
		if (mPanel == null)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = from * (1f - factor) + to * factor;
	}

	/// <summary>Tweens the object's alpha from its current value to the given one over duration seconds (reusing or adding the TweenAlpha).</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Prepare<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.StartBegun();
		return comp;
	}
}
