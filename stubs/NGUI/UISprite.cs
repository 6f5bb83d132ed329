// Stand-in for NGUI's UISprite (not the real library): the widget holds its values (sprite name, color); nothing is drawn.
using UnityEngine;

/// <summary>Atlas sprite widget; only the sprite's name is kept.</summary>
public class UISprite : UIWidget
{
	[SerializeField]
	string mSpriteName = string.Empty;

	/// <summary>Name of the sprite in the atlas.</summary>
	public string spriteName
	{
		get
		{
			return mSpriteName;
		}
		set
		{
			mSpriteName = value;
		}
	}
}
