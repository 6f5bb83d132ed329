/*
 * Test helper that, on release, gives the local player profile 10000 coins with 50 as the second
 * argument, plus 10 hearts, when a profile exists.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.TestHelper
{
	public class AddCoinsButton : MonoBehaviour
	{

		private void OnPress (bool isDown)
		{
			if (!isDown)
			{
				PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile ();
		
				if(playerProfile != null)
				{
					playerProfile.AddCoins(10000 , 50);
					playerProfile.AddHearts(10);
				}
			}
		}
	}
}
