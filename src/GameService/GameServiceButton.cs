/*
 * On Start, sets a serialized UISprite to the sprite named by _googlePlayServiceSpriteName and
 * resizes it to that sprite's pixel size.
 */
using UnityEngine;

namespace Fenrivel.GameService
{
	public class GameServiceButton : MonoBehaviour
	{
		[SerializeField]
		private string _googlePlayServiceSpriteName;
		
		[SerializeField]		
		private string _gameCenterSpriteName;
		
		[SerializeField]
		private UISprite _spriteIcon;
		
		private void Start ()
		{
			_spriteIcon.spriteName = _googlePlayServiceSpriteName;
			_spriteIcon.MakePixelPerfect();
		}
	}
}
