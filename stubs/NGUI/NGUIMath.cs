// Stand-in for NGUI's NGUIMath (not the real library): widget bounds computed from the widgets' transforms.
using UnityEngine;

/// <summary>
/// Bounds of the UIWidgets at or below a transform. Each widget is a rectangle centred on its
/// transform, relativeSize in its local units, so its pixel size is localScale * relativeSize.
/// </summary>
public static class NGUIMath
{
	/// <summary>World-space bounds of the widgets at or below trans; an empty box at trans.position if there are none.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return WidgetBounds(trans, p => p, trans.position);
	}

	/// <summary>Bounds of the widgets at or below trans, in trans's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>Bounds of the widgets at or below child, in root's local space; an empty box at the origin if there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		return WidgetBounds(child, root.InverseTransformPoint, Vector3.zero);
	}

	/// <summary>The widgets' corners (world points mapped by toSpace) boxed; an empty box at emptyCenter if there are none.</summary>
	static Bounds WidgetBounds(Transform trans, System.Func<Vector3, Vector3> toSpace, Vector3 emptyCenter)
	{
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (w == null)
			{
				continue;
			}
			Transform wt = w.cachedTransform;
			Vector2 size = w.relativeSize;
			float hx = size.x * 0.5f;
			float hy = size.y * 0.5f;
			Include(toSpace(wt.TransformPoint(new Vector3(-hx, -hy, 0f))), ref min, ref max, ref any);
			Include(toSpace(wt.TransformPoint(new Vector3(-hx, hy, 0f))), ref min, ref max, ref any);
			Include(toSpace(wt.TransformPoint(new Vector3(hx, hy, 0f))), ref min, ref max, ref any);
			Include(toSpace(wt.TransformPoint(new Vector3(hx, -hy, 0f))), ref min, ref max, ref any);
		}
		return any ? new Bounds((min + max) * 0.5f, max - min) : new Bounds(emptyCenter, Vector3.zero);
	}

	static void Include(Vector3 p, ref Vector3 min, ref Vector3 max, ref bool any)
	{
		if (!any)
		{
			min = p;
			max = p;
			any = true;
			return;
		}
		min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
		max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
	}
}
