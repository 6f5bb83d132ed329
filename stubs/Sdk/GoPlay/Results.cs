// Stand-in for the GoPlay SDK's result and profile types (not the real service).
using System;
using System.Collections.Generic;

namespace GoPlaySDK
{
	public enum Error
	{
		None,
		MissingCredentials,
		WrongPassword,
		UserNameTaken,
		OauthUserNotExist,
		NotLoggedIn,
		ExchangeNotFound
	}

	/// <summary>
	/// A reply from the stand-in: Succeeded, or an ErrorCode with a Message.
	/// </summary>
	public class Result : IResult
	{
		public bool Succeeded { get; set; }

		public string Message { get; set; }

		public Error ErrorCode { get; set; }

		internal T Fill<T>(Error error, string message) where T : Result
		{
			Succeeded = error == Error.None;
			ErrorCode = error;
			Message = message;
			return (T)this;
		}

		public override string ToString()
		{
			return GetType().Name + (Succeeded ? "(ok)" : "(" + ErrorCode + ": " + Message + ")");
		}
	}

	public class LoginResult : Result
	{
		public UserProfile Profile { get; set; }
	}

	public class RegisterResult : Result
	{
		public UserProfile Profile { get; set; }
	}

	public class ProfileResult : Result
	{
		public UserProfile Profile { get; set; }
	}

	public class GetUnFullFilledExchangesResult : Result
	{
		public GetUnFullFilledExchangesResult()
		{
			Exchanges = new List<Exchange>();
		}

		public List<Exchange> Exchanges { get; set; }
	}

	public class FullFillExchangeResult : Result
	{
		public Exchange Exchange { get; set; }
	}

	/// <summary>
	/// An item bought outside the game that the game still has to hand out.
	/// </summary>
	public class Exchange
	{
		public Guid TransactionId { get; set; }

		public string ExchangeOptionIdentifier { get; set; }

		public int Quantity { get; set; }

		public bool IsFulfilled { get; set; }
	}

	/// <summary>
	/// A stand-in account. Avatar is empty: the game skips downloading a picture.
	/// </summary>
	public class UserProfile
	{
		public int Id { get; set; }

		public string UserName { get; set; }

		public string NickName { get; set; }

		public string Email { get; set; }

		public Gender Gender { get; set; }

		public string Avatar { get; set; }

		internal UserProfile Copy()
		{
			return (UserProfile)MemberwiseClone();
		}
	}

	/// <summary>
	/// The signed-in session; CurrentUser can also be set by the game.
	/// </summary>
	public class UserSession
	{
		public string GameId { get; internal set; }

		public string SessionId { get; internal set; }

		public bool HasLoggedIn
		{
			get { return !string.IsNullOrEmpty(SessionId); }
		}

		public UserProfile CurrentUser { get; set; }
	}
}
