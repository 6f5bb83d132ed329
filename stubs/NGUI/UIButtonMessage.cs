// Stand-in for NGUI's UIButtonMessage (not the real library): a button sends a message by name to a target when clicked.
using UnityEngine;

/// <summary>
/// On click, sends functionName to target (this object when none is set), as the scene wires a
/// button to a handler by name. The message is sent without an argument, so a press handler
/// (bool) is called with false, the release.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			(target != null ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
