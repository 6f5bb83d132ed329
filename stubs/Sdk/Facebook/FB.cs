// Stand-in for the Facebook SDK's FB entry point (not the real service): log-in makes a local stand-in account; no Graph API, no app requests.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	/// <summary>
	/// Static entry point. Every callback runs before the call returns.
	/// Log-in always succeeds with a stand-in account made on this machine (ids start with "standin"),
	/// Graph API calls and app requests answer with an error result.
	/// </summary>
	public static class FB
	{
		private static readonly StandInFacebook Implementation = new StandInFacebook();

		public static bool IsLoggedIn
		{
			get { return Implementation.LoggedIn; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Implementation.Init(onInitComplete, onHideUnity);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Implementation.LogInWithReadPermissions(permissions, callback);
		}

		public static void LogOut()
		{
			Implementation.LogOut();
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Implementation.API(query, method, formData, callback);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Implementation.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, callback);
		}

		public static void ActivateApp()
		{
			Implementation.ActivateApp(null);
		}
	}

	/// <summary>
	/// The stand-in behind FB.
	/// </summary>
	internal sealed class StandInFacebook : IFacebook
	{
		internal const string NoGraphError = "stand-in: no Facebook graph";
		internal const string NoAppRequestError = "stand-in: no Facebook app requests";

		private static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(60);

		private string _userId;

		public bool Initialized { get; private set; }

		public bool LoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			Initialized = true;
			UnityEngine.Debug.Log("[Facebook stand-in] Init");
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		/// <summary>
		/// Signs in the stand-in account: one user id per run, a fresh token per log-in, with the asked permissions
		/// added to the ones already granted.
		/// </summary>
		private void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (_userId == null)
			{
				_userId = "standin" + (BitConverter.ToUInt32(Guid.NewGuid().ToByteArray(), 0) % 1000000000u).ToString("D9");
			}

			List<string> granted = new List<string>();
			if (AccessToken.CurrentAccessToken != null)
			{
				granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
			}
			if (permissions != null)
			{
				foreach (string permission in permissions)
				{
					if (!string.IsNullOrEmpty(permission) && !granted.Contains(permission))
					{
						granted.Add(permission);
					}
				}
			}

			DateTime now = DateTime.UtcNow;
			AccessToken token = new AccessToken("standin-token-" + Guid.NewGuid().ToString("N"), _userId, now + TokenLifetime, granted, now);
			AccessToken.CurrentAccessToken = token;
			UnityEngine.Debug.Log("[Facebook stand-in] logged in as stand-in user " + _userId);

			if (callback != null)
			{
				callback(new StandInLoginResult(null, token));
			}
		}

		public void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			UnityEngine.Debug.Log("[Facebook stand-in] logged out");
		}

		public void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback)
		{
			UnityEngine.Debug.Log("[Facebook stand-in] Graph " + method + " " + query + " -> " + NoGraphError);
			if (callback != null)
			{
				callback(new StandInGraphResult(NoGraphError));
			}
		}

		public void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			UnityEngine.Debug.Log("[Facebook stand-in] app request \"" + message + "\" -> " + NoAppRequestError);
			if (callback != null)
			{
				callback(new StandInAppRequestResult(NoAppRequestError));
			}
		}

		public void ActivateApp(string appId)
		{
			UnityEngine.Debug.Log("[Facebook stand-in] ActivateApp");
		}
	}
}
