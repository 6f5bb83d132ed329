// Stand-in for NGUI's UIImageButton (not the real library): swaps the target sprite's name for the normal, hover, pressed and disabled looks.
using UnityEngine;

/// <summary>
/// Button drawn by one UISprite (target; by default the first UISprite at or below this object).
/// isEnabled=false shows disabledSprite, true shows normalSprite (hoverSprite if highlighted).
/// It reacts to the OnPress(bool) message the host sends. A look whose
/// sprite name is not set leaves the target's sprite as it is.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[SerializeField]
	UISprite mTarget;
	[SerializeField]
	bool mEnabled = true;

	/// <summary>The sprite whose name is swapped; found below this object when not assigned.</summary>
	public UISprite target
	{
		get
		{
			if (mTarget == null)
			{
				mTarget = GetComponentInChildren<UISprite>();
			}
			return mTarget;
		}
		set
		{
			mTarget = value;
		}
	}

	/// <summary>Whether the button reacts to input (the Collider's state when there is one); setting it updates the sprite.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			UpdateImage();
		}
	}

	protected virtual void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (isEnabled)
		{
			Show(UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
		}
		else
		{
			Show(disabledSprite);
		}
	}

	void Show(string spriteName)
	{
		UISprite sprite = target;
		if (sprite != null && !string.IsNullOrEmpty(spriteName))
		{
			sprite.spriteName = spriteName;
		}
	}

	void OnPress(bool pressed)
	{
		if (!enabled || !isEnabled)
		{
			return;
		}
		if (pressed)
		{
			Show(pressedSprite);
		}
		else
		{
			Show(UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
		}
	}
}
