using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// When the game server refuses the session (its token was replaced by a log-in elsewhere, or
	/// the id or token is missing), logs the player out so that the game no longer acts logged in.
	/// </summary>
	public class AWSAuthorizeErrorHandler : MonoBehaviour
	{
		public void Initialize(AWSElasticBeanStalk awsElasticBeanStalk)
		{
			awsElasticBeanStalk.me_onAuthorizeError += OnAuthorizeError;
		}

		private void OnAuthorizeError(string command, EAuthorizeError error)
		{
			Debug.LogWarning("Game server refused " + command + ": " + error);
			ApplicationFactory.GetGameOnlineManager().LogOut(false);
		}
	}
}
