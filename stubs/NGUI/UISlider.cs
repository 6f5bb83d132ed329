// Stand-in for NGUI's UISlider (not the real library): holds the 0..1 value and reports changes through onValueChange.
using UnityEngine;

/// <summary>Slider or progress bar. sliderValue is clamped to 0..1; a change calls onValueChange(newValue).</summary>
public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>Called with the new value whenever sliderValue changes.</summary>
	public OnValueChange onValueChange;

	[SerializeField]
	float mValue = 1f;

	/// <summary>Current value, 0..1; a change calls onValueChange.</summary>
	public float sliderValue
	{
		get
		{
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val)
			{
				return;
			}
			mValue = val;
			if (onValueChange != null)
			{
				onValueChange(val);
			}
		}
	}
}
