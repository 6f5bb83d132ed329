// Stand-in for the Facebook SDK's AccessToken (not the real service): a token made on this machine by the stand-in log-in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	/// <summary>
	/// The token of the signed-in stand-in account. CurrentAccessToken is null while logged out.
	/// </summary>
	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions != null ? new List<string>(permissions) : new List<string>();
			LastRefresh = lastRefresh;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public DateTime ExpirationTime { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }

		public DateTime? LastRefresh { get; private set; }

		public override string ToString()
		{
			return "AccessToken(user " + UserId + ", expires " + ExpirationTime.ToString("u") + ")";
		}
	}
}
