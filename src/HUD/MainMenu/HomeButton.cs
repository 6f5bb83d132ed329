/*
 * On release of a press, this object loads the new main menu scene.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Level;
using Fenrivel.Scene;

namespace Fenrivel.HUD.MainMenu
{
	public class HomeButton : MonoBehaviour
	{
		
		private void OnPress(bool isPress)
		{
			if (isPress == false)
				Application.LoadLevel (SceneCollection.NewMainMenuScene);
		}
		
	}
}
