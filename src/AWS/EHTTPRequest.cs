/*
 * Names the four HTTP verbs a request can use.
 */
using UnityEngine;


namespace Fenrivel.AWS
{
	public enum EHTTPRequest
	{
		GET    ,
		POST   ,
		PUT    ,
		DELETE ,
	}
}
