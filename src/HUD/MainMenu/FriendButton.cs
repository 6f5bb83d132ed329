/*
 * Loads the new main menu scene when a press on this object is released.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Level;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu
{
	public class FriendButton : MonoBehaviour
	{
		private void OnPress(bool isPress)
		{
			if (isPress == false)
				Application.LoadLevel (SceneCollection.NewMainMenuScene);
		}
	}
}
