// Stand-in for NGUI's UICamera (not the real library): holds event settings and finds UI cameras by layer; it does not read or dispatch input (the host sends OnClick/OnPress with GameObject.SendMessage).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a Camera as an NGUI event camera. eventReceiverMask selects the layers that may
/// receive events (0 blocks all UI input). The host that delivers input sets current while it
/// dispatches and hoveredObject to the object under the pointer.
/// </summary>
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> mList = new List<UICamera>();

	/// <summary>The UI camera whose event is being handled (set by the host that dispatches input), or null.</summary>
	public static UICamera current;

	/// <summary>The object currently under the pointer (set by the host that dispatches input), or null.</summary>
	public static GameObject hoveredObject;

	/// <summary>Layers whose objects receive events; everything by default.</summary>
	public LayerMask eventReceiverMask = -1;

	/// <summary>The Camera component on the same object.</summary>
	public Camera cachedCamera
	{
		get
		{
			return GetComponent<Camera>();
		}
	}

	/// <summary>True if the object is the one under the pointer.</summary>
	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	/// <summary>The first enabled UICamera whose camera renders the given layer, or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < mList.Count; ++i)
		{
			UICamera uiCam = mList[i];
			if (uiCam == null)
			{
				continue;
			}
			Camera cam = uiCam.cachedCamera;
			if (cam != null && (cam.cullingMask & layerMask) != 0)
			{
				return uiCam;
			}
		}
		return null;
	}

	protected virtual void OnEnable()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
	}

	protected virtual void OnDisable()
	{
		mList.Remove(this);
		if (current == this)
		{
			current = null;
		}
	}
}
