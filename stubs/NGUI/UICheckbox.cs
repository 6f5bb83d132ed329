// Stand-in for NGUI's UICheckbox (not the real library): holds the checked state and reports changes through onStateChange.
using UnityEngine;

/// <summary>
/// Toggle. Setting isChecked to a different value calls onStateChange(newValue); the OnClick
/// message the host sends flips the state. A new checkbox starts checked, as NGUI's did.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>Called with the new state whenever isChecked changes.</summary>
	public OnStateChange onStateChange;

	[SerializeField]
	bool mChecked = true;

	/// <summary>The checked state; a change calls onStateChange.</summary>
	public bool isChecked
	{
		get
		{
			return mChecked;
		}
		set
		{
			if (mChecked == value)
			{
				return;
			}
			mChecked = value;
			if (onStateChange != null)
			{
				onStateChange(value);
			}
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}
}
