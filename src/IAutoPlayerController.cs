/*
 * Controls an automatic player: give it a user ID and picture, start it, and remove it either at
 * once or not.
 */
using UnityEngine;

namespace Fenrivel
{
	public interface IAutoPlayerController
	{
		void SetAutoPlayerUserID( string userID, Texture plyaerPic );
		void StartAutoPlayer();
		void RemoveAutoPlayer( bool immediately );
	}
}
