// Stand-in for NGUI's TweenColor (not the real library): tweens the color of the widget on its object.
using UnityEngine;

/// <summary>Tweens the color of the UIWidget on this object (or the first one below it) from 'from' to 'to'.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mOwnColor = Color.white;

	/// <summary>The target widget's current color (kept by the tween itself when there is no widget).</summary>
	public Color color
	{
		get
		{
			UIWidget w = FindTarget();
			return w != null ? w.color : mOwnColor;
		}
		set
		{
			UIWidget w = FindTarget();
			if (w != null)
			{
				w.color = value;
			}
			else
			{
				mOwnColor = value;
			}
		}
	}

	UIWidget FindTarget()
	{
		if (mWidget == null || mWidget.gameObject != gameObject)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
		}
		return mWidget;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float k = 1f - factor;
		color = new Color(
			from.r * k + to.r * factor,
			from.g * k + to.g * factor,
			from.b * k + to.b * factor,
			from.a * k + to.a * factor);
	}
}
