/*
 * On click, tries to open a page in the Facebook app, waits one second, and opens the web page
 * only if no application pause was seen meanwhile.
 */
using UnityEngine;
using System.Collections;

namespace Fenrivel.HUD
{
	public class ContactButton : MonoBehaviour {

		bool leftApp;
		
		private IEnumerator OpenFacebookPage()
		{
			leftApp = false;
			Application.OpenURL("fb://page/PAGE_ID");
			yield return new WaitForSeconds(1);

			if (leftApp)
			{
				leftApp = false;
			}
			else
			{
				Application.OpenURL("https://www.facebook.com/sampledevpage");
			}
		}

		void OnApplicationPause()
		{
			leftApp = true;
		}

		void OnClick()
		{
			StartCoroutine(OpenFacebookPage());
		}
	}
}
