// Stand-in for NGUI's UICheckbox (not the real library): holds the checked state and reports changes through onStateChange.
using UnityEngine;

/// <summary>
/// Toggle. Setting isChecked to a different value calls onStateChange(newValue); the OnClick
/// message the host sends flips the state. A new checkbox starts checked, as NGUI's did.
/// Boxes sharing a radioButtonRoot are one group: checking one unchecks the others, and a click
/// leaves a checked box of a group checked.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>Called with the new state whenever isChecked changes.</summary>
	public OnStateChange onStateChange;

	/// <summary>The group's root, or null for a box on its own.</summary>
	public Transform radioButtonRoot;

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
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (other != this && other.radioButtonRoot == radioButtonRoot)
					{
						other.isChecked = false;
					}
				}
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
		if (enabled && (radioButtonRoot == null || !mChecked))
		{
			isChecked = !isChecked;
		}
	}
}
