/*
 * Lists authorization failure kinds and a callback that reports the failed command with its error.
 */
using UnityEngine;

namespace Fenrivel.AWS
{
	public enum EAuthorizeError
	{
		NONE,
		FB_TOKEN_ERROR,
		DONT_HAVE_TOKEN_OR_ID,
	}

	public delegate void D_OnAuthorizeError( string command, EAuthorizeError err );
}
