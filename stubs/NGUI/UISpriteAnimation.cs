// Stand-in for NGUI's UISpriteAnimation (not the real library): steps the UISprite on its object through a list of sprite names.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flip-book animation of the UISprite on the same object. There is no atlas in this stand-in,
/// so the frames are the sprite names in spriteNames (in order). It plays on game time at
/// framesPerSecond, wrapping when loop is set and stopping on the last frame otherwise.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;

	/// <summary>The frames, in play order (NGUI took them from the atlas).</summary>
	public List<string> spriteNames = new List<string>();

	float mDelta;
	int mIndex;
	bool mActive = true;

	/// <summary>Number of frames.</summary>
	public int frames
	{
		get
		{
			return spriteNames != null ? spriteNames.Count : 0;
		}
	}

	/// <summary>Goes back to the first frame, shows it and plays again.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		ShowFrame();
	}

	protected virtual void Update()
	{
		if (!mActive || framesPerSecond <= 0 || frames == 0)
		{
			return;
		}
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		bool changed = false;
		while (mDelta >= rate && mActive)
		{
			mDelta -= rate;
			if (mIndex + 1 < frames)
			{
				++mIndex;
			}
			else if (loop)
			{
				mIndex = 0;
			}
			else
			{
				mActive = false;
			}
			changed = true;
		}
		if (changed)
		{
			ShowFrame();
		}
	}

	void ShowFrame()
	{
		if (frames == 0)
		{
			return;
		}
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = spriteNames[Mathf.Clamp(mIndex, 0, frames - 1)];
		}
	}
}
