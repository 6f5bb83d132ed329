// Stand-in for NGUI's UILabel (not the real library): the widget holds its values (text, line width, color); nothing is drawn.
using UnityEngine;

/// <summary>
/// Text widget. localScale is the font size; relativeSize estimates the printed text in font
/// units (each character half a unit wide, one unit per line, wrapped at lineWidth pixels).
/// </summary>
public class UILabel : UIWidget
{
	const float CharWidth = 0.5f;

	[SerializeField]
	string mText = string.Empty;
	[SerializeField]
	int mLineWidth;

	/// <summary>The label's text (never null).</summary>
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

	/// <summary>Maximum line width in pixels before wrapping; 0 means no wrapping.</summary>
	public int lineWidth
	{
		get
		{
			return mLineWidth;
		}
		set
		{
			mLineWidth = value;
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			float fontSize = transform.localScale.x;
			int wrapChars = 0;
			if (mLineWidth > 0 && fontSize > 0f)
			{
				wrapChars = Mathf.Max(1, (int)(mLineWidth / (fontSize * CharWidth)));
			}
			int lines = 0;
			int widest = 0;
			string[] paragraphs = mText.Split('\n');
			for (int i = 0; i < paragraphs.Length; ++i)
			{
				int length = paragraphs[i].Length;
				if (wrapChars > 0 && length > wrapChars)
				{
					lines += (length + wrapChars - 1) / wrapChars;
					widest = Mathf.Max(widest, wrapChars);
				}
				else
				{
					lines += 1;
					widest = Mathf.Max(widest, length);
				}
			}
			return new Vector2(Mathf.Max(widest * CharWidth, 0.01f), Mathf.Max(lines, 1));
		}
	}
}
