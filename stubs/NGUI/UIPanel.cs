// Stand-in for NGUI's UIPanel (not the real library): the panel holds its values (alpha, clip range) and the widgets it owns; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups the widgets below it. alpha fades the whole panel (0..1); clipRange is the visible
/// rectangle in the panel's local space: (centre x, centre y, width, height), zero size = no clipping.
/// </summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField]
	float mAlpha = 1f;
	[SerializeField]
	Vector4 mClipRange = Vector4.zero;
	List<UIWidget> mWidgets;

	/// <summary>Panel-wide opacity, clamped to 0..1.</summary>
	public float alpha
	{
		get
		{
			return mAlpha;
		}
		set
		{
			mAlpha = Mathf.Clamp01(value);
		}
	}

	/// <summary>Clipping rectangle (x, y = centre; z, w = width, height) in the panel's local space.</summary>
	public Vector4 clipRange
	{
		get
		{
			return mClipRange;
		}
		set
		{
			mClipRange = value;
		}
	}

	protected virtual void Awake()
	{
		mWidgets = new List<UIWidget>();
	}

	internal void AddWidget(UIWidget widget)
	{
		if (mWidgets == null)
		{
			mWidgets = new List<UIWidget>();
		}
		if (widget != null && !mWidgets.Contains(widget))
		{
			mWidgets.Add(widget);
		}
	}

	/// <summary>Stops the panel from managing (drawing) the widget; the widget itself is untouched.</summary>
	public void RemoveWidget(UIWidget widget)
	{
		if (widget == null || mWidgets == null)
		{
			return;
		}
		if (mWidgets.Remove(widget))
		{
			widget.ForgetPanel(this);
		}
	}
}
