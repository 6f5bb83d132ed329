// Stand-in for NGUI's UIDraggablePanel (not the real library): scrolls a clipped panel's contents by moving the panel and shifting its clip range the opposite way.
using UnityEngine;

/// <summary>
/// Scroll view over the widgets below it. Moving the contents by v moves this transform by v
/// and the UIPanel's clipRange by -v, so the visible window stays put on screen. Positions are
/// in the panel's local units; the drag amount is 0 at the top/left end and 1 at the bottom/right.
/// There is no momentum: Scroll and Drag move at once. The host drives dragging with Press/Drag.
/// An axis scrolls only when its scale is not 0, the UIPanel has a clip size on it and the
/// contents are larger than that size.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>Local units moved per unit of Scroll() (after scrollWheelFactor).</summary>
	const float ScrollUnits = 100f;

	/// <summary>Which axes the contents may move along (0 locks an axis).</summary>
	public Vector3 scale = new Vector3(1f, 1f, 0f);

	/// <summary>Multiplier applied to Scroll() amounts.</summary>
	public float scrollWheelFactor = 0f;

	/// <summary>When true, Scroll and the end of a drag keep the contents within the clip area.</summary>
	public bool restrictWithinPanel = true;

	/// <summary>Called when a drag ends (Press(false)).</summary>
	public OnDragFinished onDragFinished;

	bool mPressed;

	/// <summary>The UIPanel on this object that provides the clip area.</summary>
	public UIPanel panel
	{
		get
		{
			return GetComponent<UIPanel>();
		}
	}

	/// <summary>Bounds of the contents in this panel's local space.</summary>
	public Bounds bounds
	{
		get
		{
			return NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		}
	}

	/// <summary>True if the contents are wider than the clip area and may move horizontally.</summary>
	public bool shouldMoveHorizontally
	{
		get
		{
			Vector4 cr = ClipRange();
			return scale.x != 0f && cr.z > 0f && bounds.size.x > cr.z + 0.001f;
		}
	}

	/// <summary>True if the contents are taller than the clip area and may move vertically.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			Vector4 cr = ClipRange();
			return scale.y != 0f && cr.w > 0f && bounds.size.y > cr.w + 0.001f;
		}
	}

	Vector4 ClipRange()
	{
		UIPanel p = panel;
		return p != null ? p.clipRange : Vector4.zero;
	}

	/// <summary>Moves the contents by the given local offset (no restriction).</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
	}

	/// <summary>
	/// Scrolls by delta * scrollWheelFactor steps: a positive delta moves the view towards the
	/// top/left end, a negative one towards the bottom/right end.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || delta == 0f)
		{
			return;
		}
		float amount = delta * scrollWheelFactor * ScrollUnits;
		float dx = shouldMoveHorizontally ? amount * scale.x : 0f;
		float dy = shouldMoveVertically ? -amount * scale.y : 0f;
		if (dx == 0f && dy == 0f)
		{
			return;
		}
		MoveRelative(new Vector3(dx, dy, 0f));
		if (restrictWithinPanel)
		{
			RestrictWithinBounds();
		}
	}

	/// <summary>Puts the view at the given drag amounts (0 = top/left end, 1 = bottom/right end) on each axis that can scroll (others are left as they are).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		Vector4 cr = ClipRange();
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float cx = cr.x;
		float cy = cr.y;
		if (shouldMoveHorizontally)
		{
			cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		}
		if (shouldMoveVertically)
		{
			cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		}
		if (cx != cr.x || cy != cr.y)
		{
			MoveRelative(new Vector3(cr.x - cx, cr.y - cy, 0f));
		}
	}

	/// <summary>Returns the view to the top/left end (on each axis that can scroll).</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Keeps the clip window inside the contents on each axis that can scroll.</summary>
	void RestrictWithinBounds()
	{
		Bounds b = bounds;
		Vector4 cr = ClipRange();
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float cx = cr.x;
		float cy = cr.y;
		if (shouldMoveHorizontally)
		{
			cx = Mathf.Clamp(cx, b.min.x + hx, b.max.x - hx);
		}
		if (shouldMoveVertically)
		{
			cy = Mathf.Clamp(cy, b.min.y + hy, b.max.y - hy);
		}
		if (cx != cr.x || cy != cr.y)
		{
			MoveRelative(new Vector3(cr.x - cx, cr.y - cy, 0f));
		}
	}
}
