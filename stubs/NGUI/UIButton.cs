// Stand-in for NGUI's UIButton (not the real library): holds whether the button accepts input.
using UnityEngine;

/// <summary>
/// Plain button. isEnabled is the state of the object's Collider when it has one (a disabled
/// collider receives no clicks); without a collider the value is kept by the button itself.
/// </summary>
public class UIButton : MonoBehaviour
{
	[SerializeField]
	bool mEnabled = true;

	/// <summary>Whether the button reacts to input.</summary>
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
		}
	}
}
