using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Where a draggable panel's view stands in its contents: 0 at the top/left end, 1 at the
	/// bottom/right end (NGUI's drag amount), and whether it can scroll at all.
	/// </summary>
	public static class UIDraggablePanelHelper
	{
		public static bool CanPanelMoveHorizontal(UIDraggablePanel panel)
		{
			return panel.shouldMoveHorizontally;
		}

		public static bool CanPanelMoveVertical(UIDraggablePanel panel)
		{
			return panel.shouldMoveVertically;
		}

		public static float GetNormalizePosX(UIDraggablePanel panel)
		{
			Bounds bounds = panel.bounds;
			Vector4 clip = panel.panel.clipRange;
			return Normalize(clip.x, bounds.min.x + clip.z * 0.5f, bounds.max.x - clip.z * 0.5f);
		}

		public static float GetNormalizePosY(UIDraggablePanel panel)
		{
			Bounds bounds = panel.bounds;
			Vector4 clip = panel.panel.clipRange;
			return Normalize(clip.y, bounds.max.y - clip.w * 0.5f, bounds.min.y + clip.w * 0.5f);
		}

		private static float Normalize(float value, float start, float end)
		{
			return start == end ? 0f : Mathf.Clamp01((value - start) / (end - start));
		}
	}
}
