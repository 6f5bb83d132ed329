// Stand-in for NGUI's UIInput (not the real library): holds the text of an input field.
using UnityEngine;

/// <summary>Text input field; only the text is kept (never null).</summary>
public class UIInput : MonoBehaviour
{
	[SerializeField]
	string mText = string.Empty;

	/// <summary>The field's text.</summary>
	public string text
	{
		get
		{
			return mText;
		}
		set
		{
			mText = value ?? string.Empty;
		}
	}
}
