using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// The boxes WidgetGroupPivot compares to notice a change: a shown widget's box in its parent's
	/// space, and for a hidden one only its place, as it takes no room.
	/// </summary>
	public partial class WidgetGroupPivot
	{
		void GetActiveWidgetBound(UIWidget widget, out Bounds bound)
		{
			Transform widgetTransform = widget.cachedTransform;
			bound = new Bounds(widgetTransform.localPosition, Vector3.Scale(widgetTransform.localScale, widget.relativeSize));
		}

		void GetInactiveWidgetBound(UIWidget widget, out Bounds bound)
		{
			bound = new Bounds(widget.cachedTransform.localPosition, Vector3.zero);
		}
	}
}
