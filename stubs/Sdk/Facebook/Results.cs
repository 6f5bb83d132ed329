// Stand-in for the Facebook SDK's result objects (not the real service): results made by the local stand-in.
using System.Collections.Generic;

namespace Facebook.Unity
{
	/// <summary>
	/// A result with an optional error and a dictionary; RawResult is the dictionary as JSON.
	/// </summary>
	internal class StandInResult : IResult
	{
		public StandInResult(string error, IDictionary<string, object> resultDictionary, bool cancelled)
		{
			Error = error;
			ResultDictionary = resultDictionary;
			Cancelled = cancelled;
			// In the real SDK, RawResult is the response text as received and ResultDictionary is
			// parsed from it. Here it goes the other way: RawResult is built by serializing the
			// dictionary, and is empty when there is none.
			RawResult = resultDictionary != null ? JsonFx.Json.JsonWriter.Serialize(resultDictionary) : string.Empty;
		}

		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get; private set; }

		public bool Cancelled { get; private set; }

		public override string ToString()
		{
			return GetType().Name + "(error: " + (Error ?? "none") + ", cancelled: " + Cancelled + ", raw: " + RawResult + ")";
		}
	}

	internal class StandInLoginResult : StandInResult, ILoginResult
	{
		public StandInLoginResult(string error, AccessToken accessToken) : base(error, ToDictionary(accessToken), false)
		{
			AccessToken = accessToken;
		}

		public AccessToken AccessToken { get; private set; }

		private static IDictionary<string, object> ToDictionary(AccessToken accessToken)
		{
			if (accessToken == null)
			{
				return null;
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["user_id"] = accessToken.UserId;
			result["access_token"] = accessToken.TokenString;
			result["expiration_timestamp"] = accessToken.ExpirationTime.ToString("o");
			result["permissions"] = new List<string>(accessToken.Permissions);
			return result;
		}
	}

	internal class StandInGraphResult : StandInResult, IGraphResult
	{
		public StandInGraphResult(string error) : base(error, null, false)
		{
		}

		public IList<object> ResultList
		{
			get { return null; }
		}

		public UnityEngine.Texture2D Texture
		{
			get { return null; }
		}
	}

	internal class StandInAppRequestResult : StandInResult, IAppRequestResult
	{
		public StandInAppRequestResult(string error) : base(error, null, false)
		{
		}

		public string RequestID
		{
			get { return null; }
		}

		public IEnumerable<string> To
		{
			get { return new string[0]; }
		}
	}
}
