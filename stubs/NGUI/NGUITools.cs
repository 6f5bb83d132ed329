// Stand-in for NGUI's NGUITools (not the real library): helpers for creating, activating, finding and destroying UI objects; sounds are not played.
using UnityEngine;

/// <summary>Static helpers used by the game's HUD code.</summary>
public static class NGUITools
{
	/// <summary>Creates an empty child under parent (same layer, identity local transform).</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>Instantiates prefab (or creates an empty object when prefab is null) under parent, on the parent's layer, with an identity local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
		{
			return AddChild(parent);
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null)
		{
			Attach(parent, go);
		}
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
		{
			return;
		}
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>
	/// Activating turns on the object and every object below it; deactivating turns off only the
	/// object itself (its children keep their own state and reappear with it).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
		{
			Activate(t.GetChild(i));
		}
	}

	/// <summary>Sets only the object's own active flag.</summary>
	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>Destroys the object at the end of the frame; a GameObject is first detached from its parent so it drops out of layouts at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	/// <summary>The first T on the object or on one of its ancestors, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>The first enabled camera whose culling mask includes the layer (UI cameras first), or null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		UICamera uiCam = UICamera.FindCameraForLayer(layer);
		if (uiCam != null && uiCam.cachedCamera != null)
		{
			return uiCam.cachedCamera;
		}
		int layerMask = 1 << layer;
		Camera[] cameras = Camera.allCameras;
		if (cameras != null)
		{
			for (int i = 0; i < cameras.Length; ++i)
			{
				Camera cam = cameras[i];
				if (cam != null && (cam.cullingMask & layerMask) != 0)
				{
					return cam;
				}
			}
		}
		return null;
	}

	/// <summary>Would play the clip; no audio is produced, so it returns null.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		return null;
	}
}
