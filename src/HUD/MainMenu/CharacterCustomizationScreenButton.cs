/*
 * Loads the customization scene when a press on this object is released.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	public class CharacterCustomizationScreenButton : MonoBehaviour
	{
		private void OnPress (bool isPress)
		{
			if (isPress == false) {
				Application.LoadLevel (Scene.SceneCollection.CustomizationScene);
			}
		}
	}
}
