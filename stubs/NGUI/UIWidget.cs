// Stand-in for NGUI's UIWidget (not the real library): the widget holds its values (color, alpha, depth, size); nothing is drawn.
using UnityEngine;

/// <summary>
/// Base of every drawable NGUI element. The widget is centred on its transform; its size is
/// localScale * relativeSize (NGUI 2 kept a widget's pixel size in localScale).
/// </summary>
public class UIWidget : MonoBehaviour
{
	[SerializeField]
	Color mColor = Color.white;
	[SerializeField]
	int mDepth;
	UIPanel mPanel;

	/// <summary>Tint of the widget; alpha is color.a.</summary>
	public Color color
	{
		get
		{
			return mColor;
		}
		set
		{
			mColor = value;
		}
	}

	/// <summary>Shortcut for color.a.</summary>
	public float alpha
	{
		get
		{
			return mColor.a;
		}
		set
		{
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	/// <summary>Draw order inside the panel: higher depths are drawn over lower ones.</summary>
	public int depth
	{
		get
		{
			return mDepth;
		}
		set
		{
			mDepth = value;
		}
	}

	/// <summary>The widget's transform.</summary>
	public Transform cachedTransform
	{
		get
		{
			return transform;
		}
	}

	/// <summary>Size of the widget in its own local units, before localScale: (1, 1) for sprites and textures.</summary>
	public virtual Vector2 relativeSize
	{
		get
		{
			return Vector2.one;
		}
	}

	/// <summary>Would snap the widget to whole pixels; nothing is drawn here, so it does nothing.</summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>An enabled widget joins the nearest UIPanel above it (or on its own object).</summary>
	protected virtual void OnEnable()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null)
		{
			mPanel = panel;
			panel.AddWidget(this);
		}
	}

	/// <summary>A disabled widget leaves its panel.</summary>
	protected virtual void OnDisable()
	{
		if (mPanel != null)
		{
			mPanel.RemoveWidget(this);
			mPanel = null;
		}
	}

	internal void ForgetPanel(UIPanel panel)
	{
		if (mPanel == panel)
		{
			mPanel = null;
		}
	}
}
