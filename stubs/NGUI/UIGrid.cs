// Stand-in for NGUI's UIGrid (not the real library): lays its children out in cells of cellWidth x cellHeight.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arranges the direct children in a grid starting at (0, 0): columns go right (+x) and rows go
/// down (-y), filling a row of maxPerLine cells before starting the next (0 = a single row)
/// (NGUI's Horizontal arrangement). Inactive children are skipped when hideInactive is set.
/// With sorted, children are placed in order of name; otherwise in transform order.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children in the grid now; each keeps its own z.</summary>
	public void Reposition()
	{
		Transform myTrans = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform child = myTrans.GetChild(i);
			if (child == null)
			{
				continue;
			}
			if (hideInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			children.Add(child);
		}
		if (sorted)
		{
			// A stable sort by name, so equal names keep their transform order.
			List<Transform> ordered = new List<Transform>(children.Count);
			for (int i = 0; i < children.Count; ++i)
			{
				int at = ordered.Count;
				while (at > 0 && string.Compare(ordered[at - 1].name, children[i].name, System.StringComparison.InvariantCulture) > 0)
				{
					--at;
				}
				ordered.Insert(at, children[i]);
			}
			children = ordered;
		}

		int x = 0;
		int y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
