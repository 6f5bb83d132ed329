/*
 * Loads the slot scene when the attached NGUI widget is released; NGUI sends OnPress(false) on
 * release.
 */
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.AWS;
using JsonFx.Json;
using Fenrivel;
using Fenrivel.Online;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.MainMenu
{
	public class SlotScreenButton : MonoBehaviour
	{
		void OnPress (bool isPress)
		{
			if (!isPress)
			{
				Application.LoadLevel (SceneCollection.SlotScene);
			}
		}
	}
}
