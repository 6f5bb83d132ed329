/*
 * Test helper that, on release, resets the local player profile and clears the virtual economy
 * manager's collection of virtual goods. Either step is skipped when its object is missing.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.TestHelper
{
	public class ResetPlayerButton : MonoBehaviour
	{

		private void OnPress (bool isDown)
		{
			if (!isDown)
			{
				PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile ();
		
				if(playerProfile != null)
					playerProfile.Reset();

				VirtualEconomicManager virtualEconomicManager = ApplicationFactory.GetVirtualEconomicManager();

				if(virtualEconomicManager != null)
					virtualEconomicManager.m_allVirtualGood.Clear();
			}
		}
	}
}
