using System;
using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// A request kind that Online.cs names; nothing sends one.
	/// </summary>
	public class AWSRequestWithIAP : AWSRequest
	{
		public AWSRequestWithIAP(string endPointURL, Action<WWW> callback) : base(endPointURL, callback)
		{
		}
	}
}
