/*
 * Wraps the login SDK singleton: it exposes the current session and profile, starts login,
 * registration, profile and exchange requests, and relays the SDK's replies as its own events.
 * Awake attaches every SDK callback, so replies are handled only once this component has awoken.
 * Login, registration and profile fetches all end in LoadProfilePicture, which downloads the
 * avatar and then raises the picture event and the finished-login event, in that order; failures
 * go through OnLogInFailed instead. Unfulfilled exchanges are merged into a list that other code
 * reads and marks as used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fenrivel.Online;
using GoPlaySDK;

namespace Fenrivel.GoPlay {
	public class GoPlayManager : MonoBehaviour {
		public const string BASE_AVATAR_URL = "https://playtoken.com";
		
		/// <summary>
		/// Raised last in a successful login, after the avatar download, carrying the login system
		/// this manager stands for.
		/// </summary>
		public event System.Action<GameOnlineManager.ELoginSystem> me_onFinishedLogIn;
		public event System.Action me_onFinishedLogOut;
		public event System.Action me_onStartLogIn;
        public event System.Action<string> me_onFailedLogIn;
        public event System.Action me_onGotUnfullfilledItems;
		public event System.Action<string, Texture2D> me_onGetProfilePicture;
		public event System.Action me_onPopupMainLoginPanel;

		/// <summary>
		/// Grows across polls and is never pruned here; consumers flag entries as used instead of
		/// removing them.
		/// </summary>
		private List<UnfullfilledItemInfo> _unfullfilledItemList;
		private Texture2D _profilePicture;
		/// <summary>
		/// Kept from Register so that a successful registration can log in with the same
		/// credentials in OnRegister.
		/// </summary>
		private string _userName;
		private string _password;
		
		public List<UnfullfilledItemInfo> m_unfullfilledItemList {
			get { return _unfullfilledItemList; }
		}
		
		public Texture2D m_profilePicture {
			get { return _profilePicture; }
		}
		
		/// <summary>
		/// Null whenever the session reports no login, even if a user object is set.
		/// </summary>
		public UserProfile m_userProfile {
			get { 
				if (Singleton<GoPlaySdk>.Instance.UserSession.HasLoggedIn) {
					return Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser;
				}
				return null;
			}
		}
		
		public string m_userID {
			get { 
				if (Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser != null) {
					return Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser.Id.ToString();
				}
				return string.Empty;
			}
		}

		public string m_gameID {
			get {
				if (Singleton<GoPlaySdk>.Instance.UserSession != null) {
					return Singleton<GoPlaySdk>.Instance.UserSession.GameId;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Prefixes the user ID, e.g. ID 42 gives "GP42"; with no current user the result is just
		/// "GP".
		/// </summary>
		public string m_userIDForGameServer {
			get {
				return "GP" + m_userID;
			}
		}
		
		public string m_userSessionID {
			get {
				if(Singleton<GoPlaySdk>.Instance.UserSession.HasLoggedIn) {
					return Singleton<GoPlaySdk>.Instance.UserSession.SessionId;
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Appends the profile's avatar path to the base address; null when logged out, which makes
		/// LoadProfilePicture skip the download.
		/// </summary>
		private string _avatarURL {
			get {
				if (Singleton<GoPlaySdk>.Instance.UserSession.HasLoggedIn) {
					return BASE_AVATAR_URL + Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser.Avatar;
				}
				return null;
			}
		}
		
		/// <summary>
		/// The live server is selected before any request is made, and each SDK reply is routed to
		/// one handler below.
		/// </summary>
		private void Awake() {
			_unfullfilledItemList = new List<UnfullfilledItemInfo>();
			
			GoPlaySdk goPlaySDK = Singleton<GoPlaySdk>.Instance;
            goPlaySDK.UseLiveServer = true;
			goPlaySDK.OnRegister += OnRegister;
			goPlaySDK.OnLogin += OnLogin;
			goPlaySDK.OnLogOut += OnLogout;
			goPlaySDK.OnGetProfile += OnGetProfile;
			goPlaySDK.OnGetUnFullFilledExchanges += OnGetUnFullFilledExchanges;
			goPlaySDK.OnFullFillExchange += OnFullFilledExchange;
		}
		
		public bool HasLogInSession() {
			return Singleton<GoPlaySdk>.Instance.UserSession.HasLoggedIn;
		}
		
		#region State Response
		public void RequestUnfullfilledExchanges() {
			Singleton<GoPlaySdk>.Instance.GetUnFullFilledExchanges();
		}
		
		public void RequestToFullfillExchangeItem(string transactionId) {
			Singleton<GoPlaySdk>.Instance.FullFillExchange(transactionId);
		}	
		
		public void StartGetProfile() {
			Singleton<GoPlaySdk>.Instance.GetProfile();
		}
		
		public bool IsLogIn() {
			// Stricter than HasLogInSession: it also needs a profile, which OnLogin or
			// OnGetProfile supply.
			return Singleton<GoPlaySdk>.Instance.UserSession.HasLoggedIn && (m_userProfile != null);
		}
		
		public string GetUserName() {
			if (m_userProfile != null) {
				return m_userProfile.UserName;
			}
			
			return "None";
		}
		
		public void LogOut(string oauthToken = null) {
			// When a token is given, the OAuth binding is removed first and the session is ended
			// after it; OnLogout reports the reply.
			if (oauthToken != null) {
				Singleton<GoPlaySdk>.Instance.UnBindOAuth(oauthToken);
			}
			Singleton<GoPlaySdk>.Instance.LogOut();
		}
		#endregion

		#region login function
		public void LoginWithFacebook(string token) {
			Singleton<GoPlaySdk>.Instance.Login(SocialPlatforms.FaceBook, token);
		}

		public void Login(string userName, string password) {
			if (me_onStartLogIn != null) {
				me_onStartLogIn();
			}

			// With an existing session only the profile is fetched, and OnGetProfile then finishes
			// the login the same way OnLogin would.
			if (!HasLogInSession()) {
				Singleton<GoPlaySdk>.Instance.Login(userName, password);
			} else {
				Singleton<GoPlaySdk>.Instance.GetProfile();
			}
		}

		public void Register(string userName, string password, string email = null, 
			string nickName = null, Gender gender = Gender.Other, string referal = null) {
			_userName = userName;
			_password = password;
			Singleton<GoPlaySdk>.Instance.Register(userName, password, email, nickName, gender, referal);
		}
		#endregion

		#region onFinish Functions
		private void OnRegister(IResult r)
		{
			RegisterResult result = r as RegisterResult;
			if (result == null || !result.Succeeded) {
				OnLogInFailed(result.ErrorCode, result.Message);
			}
			else {
				// Success chains straight into Login with the stored credentials, so a
				// registration is reported through the login events.
				Login(_userName, _password);
			}
		}
		
		private void OnLogInFailed(Error errorCode, string errorMessage) {
			// A missing OAuth user asks for the main login panel instead of reporting an error
			// message.
			if (errorCode == Error.OauthUserNotExist) {
				if (me_onPopupMainLoginPanel != null) {
					me_onPopupMainLoginPanel();
				}
			}
			else {
				if (me_onFailedLogIn != null) {
					me_onFailedLogIn(errorMessage);
				}
			}
		}
		
		private void OnLogin(IResult result) {
			LoginResult r = result as LoginResult;
			// The reply's profile replaces the current user before success is checked.
			if (r != null && Singleton<GoPlaySdk>.Instance.UserSession != null) {
				Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser = r.Profile;
			}
			
			if (result == null || !result.Succeeded) {
				OnLogInFailed(result.ErrorCode, result.Message);
			}
			else {
				StartCoroutine(LoadProfilePicture());
			}
		}
		
		private void OnLogout(IResult result) {
			// Raised for every logout reply, whatever its outcome.
			if (me_onFinishedLogOut != null) {
				me_onFinishedLogOut();
			}
		}
		
		private void OnGetProfile(IResult result) {
			if (result.Succeeded)
			{
				ProfileResult r = result as ProfileResult;
				// An existing current user is kept; the reply's profile fills it only when none is
				// set.
				if (r != null && Singleton<GoPlaySdk>.Instance.UserSession != null && Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser == null)
				{
					Singleton<GoPlaySdk>.Instance.UserSession.CurrentUser = r.Profile;
				}
                
				StartCoroutine(LoadProfilePicture());
			}
			else {
				OnLogInFailed(result.ErrorCode, result.Message);
			}
		}
		
		private void OnFullFilledExchange(IResult r) {
		}
		
		/// <summary>
		/// Merges by transaction ID so repeated polls never add the same exchange twice; the event
		/// fires after every reply, empty ones included, so the poller can ask again.
		/// </summary>
		private void OnGetUnFullFilledExchanges(IResult r) {
			GetUnFullFilledExchangesResult result = r as GetUnFullFilledExchangesResult;
			if (result != null) {
				var exchanges = result.Exchanges;
                
				foreach (var exchange in exchanges) {
                    bool alreadyHaveTransaction = false;
					foreach (var item in _unfullfilledItemList) {
						if (item.m_transactionID.ToString() == exchange.TransactionId.ToString()) {
							alreadyHaveTransaction = true;
							break;
						}
					}
					
					if (!alreadyHaveTransaction) {
						_unfullfilledItemList.Add(new UnfullfilledItemInfo(exchange.ExchangeOptionIdentifier, exchange.TransactionId.ToString(), exchange.Quantity));	
					}
				}
			}
			
			if (me_onGotUnfullfilledItems != null) {
				me_onGotUnfullfilledItems();
			}
		}
		#endregion
		
		private IEnumerator LoadProfilePicture() {
			// With no avatar address the download is skipped, and _profilePicture keeps its
			// earlier texture, which is null before any download.
			if (_avatarURL != null && _avatarURL != string.Empty) {
				WWW www = new WWW(_avatarURL);
				yield return www;
				_profilePicture = www.texture;
			}
			
			if (me_onGetProfilePicture != null) {
				// The picture event carries the game-server ID and always fires before the
				// finished-login event.
				me_onGetProfilePicture(m_userIDForGameServer, _profilePicture);
			}
			
			if (me_onFinishedLogIn != null) {
				me_onFinishedLogIn(GameOnlineManager.ELoginSystem.ELS_GOPLAY);
			}
		}
	}
}
