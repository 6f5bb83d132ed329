// Stand-in for NGUI's UIRoot (not the real library): holds the virtual screen height and scales its transform so that one unit is one virtual pixel.
using UnityEngine;

/// <summary>
/// Top of an NGUI hierarchy. activeHeight is the virtual screen height in pixels: the real
/// Screen.height clamped to minimumHeight..maximumHeight when automatic, else manualHeight.
/// Each frame the root's scale is set to 2 / activeHeight, so the virtual screen is 2 world units tall.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>When true the height follows Screen.height; when false manualHeight is used.</summary>
	public bool automatic = true;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>Virtual screen height in pixels.</summary>
	public int activeHeight
	{
		get
		{
			if (!automatic)
			{
				return Mathf.Max(2, manualHeight);
			}
			int height = Screen.height;
			return Mathf.Max(2, Mathf.Clamp(height, minimumHeight, maximumHeight));
		}
	}

	protected virtual void Start()
	{
		UpdateScale();
	}

	protected virtual void Update()
	{
		UpdateScale();
	}

	void UpdateScale()
	{
		float size = 2f / activeHeight;
		Vector3 scale = transform.localScale;
		if (scale.x != size || scale.y != size || scale.z != size)
		{
			transform.localScale = new Vector3(size, size, size);
		}
	}
}
