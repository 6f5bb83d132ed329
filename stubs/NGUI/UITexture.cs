// Stand-in for NGUI's UITexture (not the real library): the widget holds its values (texture, color); nothing is drawn.
using UnityEngine;

/// <summary>Widget that shows one whole texture; only the texture reference is kept.</summary>
public class UITexture : UIWidget
{
	[SerializeField]
	Texture mTexture;

	/// <summary>The texture shown by the widget.</summary>
	public Texture mainTexture
	{
		get
		{
			return mTexture;
		}
		set
		{
			mTexture = value;
		}
	}
}
