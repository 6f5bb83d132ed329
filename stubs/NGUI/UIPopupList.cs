// Stand-in for NGUI's UIPopupList (not the real library): holds the item list and the selection, and reports changes through onSelectionChange.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Drop-down list. Setting selection to a different item calls onSelectionChange(item).</summary>
public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	/// <summary>The choices shown by the list.</summary>
	public List<string> items = new List<string>();

	/// <summary>Called with the new item whenever selection changes.</summary>
	public OnSelectionChange onSelectionChange;

	[SerializeField]
	string mSelection;

	/// <summary>The selected item; a change calls onSelectionChange.</summary>
	public string selection
	{
		get
		{
			return mSelection;
		}
		set
		{
			if (mSelection == value)
			{
				return;
			}
			mSelection = value;
			if (onSelectionChange != null)
			{
				onSelectionChange(value);
			}
		}
	}
}
