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
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets == null || widgets.Length == 0)
		{
			return new Bounds(trans.position, Vector3.zero);
		}
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (w == null)
			{
				continue;
			}
			Transform wt = w.cachedTransform;
			Vector2 size = w.relativeSize;
			float hx = size.x * 0.5f;
			float hy = size.y * 0.5f;
			Include(wt.TransformPoint(new Vector3(-hx, -hy, 0f)), ref min, ref max, ref any);
			Include(wt.TransformPoint(new Vector3(-hx, hy, 0f)), ref min, ref max, ref any);
			Include(wt.TransformPoint(new Vector3(hx, hy, 0f)), ref min, ref max, ref any);
			Include(wt.TransformPoint(new Vector3(hx, -hy, 0f)), ref min, ref max, ref any);
		}
		if (!any)
		{
			return new Bounds(trans.position, Vector3.zero);
		}
		return FromMinMax(min, max);
	}

	/// <summary>Bounds of the widgets at or below trans, in trans's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>Bounds of the widgets at or below child, in root's local space; an empty box at the origin if there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		if (widgets != null)
		{
			for (int i = 0; i < widgets.Length; ++i)
			{
				UIWidget w = widgets[i];
				if (w == null)
				{
					continue;
				}
				Transform wt = w.cachedTransform;
				Vector2 size = w.relativeSize;
				float hx = size.x * 0.5f;
				float hy = size.y * 0.5f;
				Include(root.InverseTransformPoint(wt.TransformPoint(new Vector3(-hx, -hy, 0f))), ref min, ref max, ref any);
				Include(root.InverseTransformPoint(wt.TransformPoint(new Vector3(-hx, hy, 0f))), ref min, ref max, ref any);
				Include(root.InverseTransformPoint(wt.TransformPoint(new Vector3(hx, hy, 0f))), ref min, ref max, ref any);
				Include(root.InverseTransformPoint(wt.TransformPoint(new Vector3(hx, -hy, 0f))), ref min, ref max, ref any);
			}
		}
		if (!any)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		return FromMinMax(min, max);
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

	static Bounds FromMinMax(Vector3 min, Vector3 max)
	{
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
