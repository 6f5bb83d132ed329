/*
 * Loads the control-choosing scene when the button is released, not when it is pressed.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD
{
	public class PlayButton : MonoBehaviour 
	{
		void OnPress(bool isPress)
		{
			if (!isPress)
			{
				Application.LoadLevel(SceneCollection.ChoosingControlScene);
			}
		}
	}
}
