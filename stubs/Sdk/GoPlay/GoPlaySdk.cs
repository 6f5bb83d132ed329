// Stand-in for the GoPlay SDK (not the real service): sign-in against local accounts made on this machine, in memory only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoPlaySDK
{
	/// <summary>
	/// Every call answers through its event before it returns, except GetUnFullFilledExchanges, which
	/// answers on the next frame as the service does after a round trip (the game's poller marks
	/// itself waiting after asking).
	/// Login(name, password): the first log-in under a name makes a local account with that password; later log-ins
	/// need the same password (wrong → WrongPassword, empty name or password → MissingCredentials).
	/// A failed log-in leaves any open session as it was.
	/// Register makes the account (taken name → UserNameTaken). Login(platform, token): a non-empty token signs in the
	/// local account tied to it (made on first use; a token of the Facebook stand-in's user is tied to that user);
	/// an empty one gives OauthUserNotExist.
	/// Unfulfilled exchanges come from GoPlayStandIn (empty unless a test adds some); FullFillExchange marks one done.
	/// </summary>
	public class GoPlaySdk
	{
		internal const string GameIdValue = "standin-game";

		private readonly UserSession _session = new UserSession();
		private string _accountKey;

		public GoPlaySdk()
		{
			_session.GameId = GameIdValue;
		}

		public event Action<IResult> OnRegister;
		public event Action<IResult> OnLogin;
		public event Action<IResult> OnLogOut;
		public event Action<IResult> OnGetProfile;
		public event Action<IResult> OnGetUnFullFilledExchanges;
		public event Action<IResult> OnFullFillExchange;

		/// <summary>
		/// Kept for the caller; the stand-in talks to no server either way.
		/// </summary>
		public bool UseLiveServer { get; set; }

		public UserSession UserSession
		{
			get { return _session; }
		}

		public void Register(string userName, string password, string email = null, string nickName = null, Gender gender = Gender.Other, string referal = null)
		{
			RegisterResult result = new RegisterResult();
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
			{
				Raise(OnRegister, result.Fill<RegisterResult>(Error.MissingCredentials, "User name and password are required."));
				return;
			}
			if (GoPlayStandIn.FindAccount(NameKey(userName)) != null)
			{
				Raise(OnRegister, result.Fill<RegisterResult>(Error.UserNameTaken, "User name " + userName + " is taken."));
				return;
			}
			GoPlayStandIn.Account account = GoPlayStandIn.AddAccount(NameKey(userName), userName, password, email, nickName, gender);
			result.Profile = account.Profile.Copy();
			Raise(OnRegister, result.Fill<RegisterResult>(Error.None, null));
		}

		public void Login(string userName, string password)
		{
			LoginResult result = new LoginResult();
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
			{
				Raise(OnLogin, result.Fill<LoginResult>(Error.MissingCredentials, "User name and password are required."));
				return;
			}
			GoPlayStandIn.Account account = GoPlayStandIn.FindAccount(NameKey(userName));
			if (account == null)
			{
				account = GoPlayStandIn.AddAccount(NameKey(userName), userName, password, null, null, Gender.Other);
			}
			else if (account.Password != password)
			{
				Raise(OnLogin, result.Fill<LoginResult>(Error.WrongPassword, "Wrong password."));
				return;
			}
			StartSession(NameKey(userName), account);
			result.Profile = account.Profile.Copy();
			Raise(OnLogin, result.Fill<LoginResult>(Error.None, null));
		}

		public void Login(SocialPlatforms platform, string token)
		{
			LoginResult result = new LoginResult();
			if (platform == SocialPlatforms.None || string.IsNullOrEmpty(token))
			{
				Raise(OnLogin, result.Fill<LoginResult>(Error.OauthUserNotExist, "No account is tied to this sign-in."));
				return;
			}
			string key = OAuthKey(platform, token);
			GoPlayStandIn.Account account = GoPlayStandIn.FindAccount(key);
			if (account == null)
			{
				string name = platform.ToString().ToLowerInvariant() + "_standin" + GoPlayStandIn.NextAccountNumber();
				account = GoPlayStandIn.AddAccount(key, name, null, null, name, Gender.Other);
			}
			StartSession(key, account);
			result.Profile = account.Profile.Copy();
			Raise(OnLogin, result.Fill<LoginResult>(Error.None, null));
		}

		public void LogOut()
		{
			_accountKey = null;
			_session.SessionId = null;
			_session.CurrentUser = null;
			Raise(OnLogOut, new Result().Fill<Result>(Error.None, null));
		}

		/// <summary>
		/// Forgets the account tied to this token; no event.
		/// </summary>
		public void UnBindOAuth(string token)
		{
			GoPlayStandIn.RemoveAccount(OAuthKey(SocialPlatforms.FaceBook, token));
		}

		public void GetProfile()
		{
			ProfileResult result = new ProfileResult();
			GoPlayStandIn.Account account = _session.HasLoggedIn ? GoPlayStandIn.FindAccount(_accountKey) : null;
			if (account == null)
			{
				Raise(OnGetProfile, result.Fill<ProfileResult>(Error.NotLoggedIn, "Not logged in."));
				return;
			}
			result.Profile = account.Profile.Copy();
			Raise(OnGetProfile, result.Fill<ProfileResult>(Error.None, null));
		}

		/// <summary>
		/// The exchanges not yet fulfilled; an empty list with NotLoggedIn when signed out.
		/// </summary>
		public void GetUnFullFilledExchanges()
		{
			GetUnFullFilledExchangesResult result = new GetUnFullFilledExchangesResult();
			if (!_session.HasLoggedIn)
			{
				StandIns.NextFrame.Run(() => Raise(OnGetUnFullFilledExchanges, result.Fill<GetUnFullFilledExchangesResult>(Error.NotLoggedIn, "Not logged in.")));
				return;
			}
			foreach (Exchange exchange in GoPlayStandIn.Exchanges)
			{
				if (!exchange.IsFulfilled)
				{
					result.Exchanges.Add(exchange);
				}
			}
			StandIns.NextFrame.Run(() => Raise(OnGetUnFullFilledExchanges, result.Fill<GetUnFullFilledExchangesResult>(Error.None, null)));
		}

		public void FullFillExchange(string transactionId)
		{
			FullFillExchangeResult result = new FullFillExchangeResult();
			if (!_session.HasLoggedIn)
			{
				Raise(OnFullFillExchange, result.Fill<FullFillExchangeResult>(Error.NotLoggedIn, "Not logged in."));
				return;
			}
			Exchange found = null;
			foreach (Exchange exchange in GoPlayStandIn.Exchanges)
			{
				if (!exchange.IsFulfilled && exchange.TransactionId.ToString() == transactionId)
				{
					found = exchange;
					break;
				}
			}
			if (found == null)
			{
				Raise(OnFullFillExchange, result.Fill<FullFillExchangeResult>(Error.ExchangeNotFound, "No unfulfilled exchange " + transactionId + "."));
				return;
			}
			found.IsFulfilled = true;
			result.Exchange = found;
			Raise(OnFullFillExchange, result.Fill<FullFillExchangeResult>(Error.None, null));
		}

		private void StartSession(string accountKey, GoPlayStandIn.Account account)
		{
			_accountKey = accountKey;
			_session.SessionId = "standin-session-" + Guid.NewGuid().ToString("N");
			_session.CurrentUser = account.Profile.Copy();
		}

		/// <summary>
		/// A token of the Facebook stand-in's signed-in user stands for that user (tokens change at each log-in);
		/// any other token stands for itself.
		/// </summary>
		private static string OAuthKey(SocialPlatforms platform, string token)
		{
			Facebook.Unity.AccessToken facebookToken = Facebook.Unity.AccessToken.CurrentAccessToken;
			if (platform == SocialPlatforms.FaceBook && facebookToken != null && facebookToken.TokenString == token)
			{
				return "oauth:" + platform + ":user:" + facebookToken.UserId;
			}
			return "oauth:" + platform + ":token:" + token;
		}

		private static string NameKey(string userName)
		{
			return "name:" + userName.ToLowerInvariant();
		}

		private static void Raise(Action<IResult> handler, IResult result)
		{
			Debug.Log("[GoPlay stand-in] " + result);
			if (handler != null)
			{
				handler(result);
			}
		}
	}

	/// <summary>
	/// The stand-in's in-memory data: local accounts and exchanges. AddUnfulfilledExchange and Reset are TEST-ONLY:
	/// nothing in the stand-in, the game, its settings or config calls them.
	/// </summary>
	public static class GoPlayStandIn
	{
		internal sealed class Account
		{
			public string Password;
			public UserProfile Profile;
		}

		private static readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
		private static readonly List<Exchange> _exchanges = new List<Exchange>();
		private static int _accountCount;

		/// <summary>
		/// Every exchange added, fulfilled ones included.
		/// </summary>
		public static IList<Exchange> Exchanges
		{
			get { return _exchanges; }
		}

		/// <summary>
		/// TEST-ONLY: adds an unfulfilled exchange and returns it.
		/// </summary>
		public static Exchange AddUnfulfilledExchange(string exchangeOptionIdentifier, int quantity)
		{
			Exchange exchange = new Exchange
			{
				TransactionId = Guid.NewGuid(),
				ExchangeOptionIdentifier = exchangeOptionIdentifier,
				Quantity = quantity
			};
			_exchanges.Add(exchange);
			return exchange;
		}

		/// <summary>
		/// TEST-ONLY: forgets all local accounts and exchanges (a signed-in session stays until LogOut).
		/// </summary>
		public static void Reset()
		{
			_accounts.Clear();
			_exchanges.Clear();
		}

		internal static int NextAccountNumber()
		{
			return _accountCount + 1;
		}

		internal static Account FindAccount(string key)
		{
			Account account;
			return key != null && _accounts.TryGetValue(key, out account) ? account : null;
		}

		internal static Account AddAccount(string key, string userName, string password, string email, string nickName, Gender gender)
		{
			_accountCount++;
			Account account = new Account
			{
				Password = password,
				Profile = new UserProfile
				{
					Id = _accountCount,
					UserName = userName,
					NickName = string.IsNullOrEmpty(nickName) ? userName : nickName,
					Email = email,
					Gender = gender,
					Avatar = string.Empty
				}
			};
			_accounts[key] = account;
			return account;
		}

		internal static void RemoveAccount(string key)
		{
			_accounts.Remove(key);
		}
	}
}
