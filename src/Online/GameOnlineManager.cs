/*
 * Provides a base MonoBehaviour for online login, which also fetches server status and the
 * player's country at startup. Start loads a status file from S3. OnResolveServerStatusFinished
 * then records whether the server is online, when it goes offline and which URL the Elastic
 * Beanstalk client should use. Meanwhile an HTTP coroutine looks up the country code by IP. Login
 * flows run through protected hooks that show popups via the optional GameLogInPopupManager and
 * raise the public me_ events. Most identity and login queries are virtual and return null or
 * false here, for a derived class to supply.
 */
namespace Fenrivel.Online
{
	using System;
	using System.Collections;
	using UnityEngine;
	using Fenrivel.Factory;
	using Fenrivel.AWS;
	using Fenrivel.Config;
	using Fenrivel.Facebook;
	using global::Facebook.Unity;
	using System.Collections.Generic;
	using JsonFx.Json;
	using Fenrivel.HUD.Online;

	public class GameOnlineManager : MonoBehaviour
	{
		#region Internal Enum Class
		public enum ELoginSystem {
			ELS_INVALID,
			ELS_FACEBOOK,
			ELS_GOPLAY,
		}

		enum ELoginState {
			ES_IDLE,
			ES_WAITING,
			ES_FINISH_LOGIN,
		}

		/// <summary>
		/// Pairs the server's online flag with a scheduled offline time; a time whose Ticks is 0
		/// means no shutdown is scheduled.
		/// </summary>
		public struct ServerShutdownInfo
		{
			public bool m_online;
			public DateTime m_shutdownTime;

			public ServerShutdownInfo(bool online, DateTime shutdownTime)
			{
				m_online = online;
				m_shutdownTime = shutdownTime;
			}

			/// <summary>
			/// Gives an offline state with DateTime.MinValue (Ticks 0), used as the starting state
			/// before any status file is read.
			/// </summary>
			public static ServerShutdownInfo CreateEmpty()
			{
				return new ServerShutdownInfo(false, DateTime.MinValue);
			}
		}
		#endregion

		#region Fields
		private ELoginState _loginState;
		private ELoginSystem _loginSystem;

		protected AWSElasticBeanStalk _awsElasticBeanStalk;
		protected AWSS3 _awsS3;

		private GameLogInPopupManager _gameLogInPopUpManager;

		HTTPRequest _httpRequest;

		/// <summary>
		/// True from Start until the S3 status load calls back, whether that load succeeded or
		/// failed.
		/// </summary>
		bool _waitingForServerStatus;
		ServerShutdownInfo _serverShutdownInfo;
		#endregion

		#region Event
		public event Action me_onStartLogIn;
		public event Action<ELoginSystem> me_onFinishedLogIn;
		public event Action me_onFinishedLogOut;
		public event Action me_onFailedLogIn;

		public event Action me_onFinishedGameLogIn;
		public event Action me_onFinishedGameLogOut;

		public event Action<string> me_onGetCountryCode;
		public event Action<string, Texture2D> me_onGetProfilePicture;

		public event Action me_onGotUnfullfilledItems;
		public event Action me_onPopupMainLoginPanel;
		#endregion

		#region Member
		public virtual Fenrivel.Facebook.FacebookManager m_facebookManager
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// True only in ES_WAITING; m_logInCompleted checks ES_FINISH_LOGIN in the same way, and
		/// both are false in ES_IDLE.
		/// </summary>
		public bool m_logInInProgress
		{
			get
			{
				return _loginState == ELoginState.ES_WAITING;
			}
		}

		public bool m_logInCompleted
		{
			get
			{
				return _loginState == ELoginState.ES_FINISH_LOGIN;
			}
		}

		public virtual string m_gameUserID
		{
			get
			{
				return null;
			}
		}

        public void SetGameLogInPopupManager(GameLogInPopupManager gameLoginPopupManager)
		{
			_gameLogInPopUpManager = gameLoginPopupManager;
		}

		public virtual string GetUserName()
		{
			return null;
		}

		public virtual string GetSessionToken()
		{
			return null;
		}

		public virtual string GetSecondSessionToken()
		{
			return null;
		}

		public virtual bool IsScoresReady()
		{
			return true;
		}

		public virtual Texture2D GetUserPicture()
		{
			return null;
		}

		/// <summary>
		/// Empty until the IP lookup returns, and stays empty if the lookup fails or the reply
		/// lacks countryCode.
		/// </summary>
		public string m_countryCode
		{
			get;
			private set;
		}

		public virtual string m_gameID
		{
			get
			{
				return null;
			}
		}
		
		public virtual string m_secondGameUserID
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region Unity Function
		protected virtual void Start ()
		{

			_awsElasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
			_awsS3 = ApplicationFactory.GetAWSS3();

			// Set before the load starts so IsStillRetrievingServerStastus reports true until the
			// callback clears it.
			_waitingForServerStatus = true;

			AssetOnServerConfig config = ApplicationFactory.GetGameConfig().m_assetOnServerConfig;

			_awsS3.Load(config.m_awsS3Region, 
			            config.m_awsS3BucketName, 
			            config.m_statusFilePath, 
			            serverStatusResponse => { 
				
				_waitingForServerStatus = false;

				bool success = string.IsNullOrEmpty(serverStatusResponse.error);

				Debug.LogFormat("serverStatusSuccess={0} Error={1}", success, serverStatusResponse.error);
				
				// A failed load passes null, which OnResolveServerStatusFinished treats as no
				// data, so the shutdown info is not changed.
				if(success)
				{
					OnResolveServerStatusFinished(serverStatusResponse.text);
				}
				else
				{
					OnResolveServerStatusFinished(null);
				}
			});

			this.m_countryCode = string.Empty;
			_serverShutdownInfo = ServerShutdownInfo.CreateEmpty();
				
			// Queries an IP geolocation service; the request only progresses while this
			// MonoBehaviour runs the coroutine.
			_httpRequest = new HTTPRequest("http://ip-api.com/json"
        	                              ,GetIPInfoCallback); 

        	this.StartCoroutine(_httpRequest.StartRequestCoroutine());
		}
		#endregion

		#region Function
		public bool IsStillRetrievingServerStastus()
		{
			return _waitingForServerStatus;
		}

		/// <summary>
		/// Online requires the status flag and either no scheduled time (Ticks 0) or a time still
		/// in the future. Example: online with StartOffline one hour ahead gives true now and false
		/// after that hour; online with no StartOffline stays true.
		/// </summary>
		public bool IsServerOnline()
		{
			return _serverShutdownInfo.m_online &&
			(_serverShutdownInfo.m_shutdownTime.Ticks == 0 || DateTime.Now < _serverShutdownInfo.m_shutdownTime);
		}

		/// <summary>
		/// The offline time is always written to the out parameter. With no scheduled time,
		/// MinValue is never later than now, so the result is false; it is true only while online
		/// and before the shutdown time.
		/// </summary>
		public bool IsServerAboutToOffline(out DateTime offlineTime)
		{
			offlineTime = _serverShutdownInfo.m_shutdownTime;

			if(_serverShutdownInfo.m_online)
			{
				return DateTime.Now < _serverShutdownInfo.m_shutdownTime;
			}

			return false;
		}

		protected virtual void OnResolveServerStatusFinished(string jsonText)
		{
			if(!string.IsNullOrEmpty(jsonText))
			{
				var jsonDict = JsonReader.Deserialize(jsonText) as Dictionary<string, System.Object>;

				// Resets to the empty state first, so a missing Status key leaves the server
				// marked offline.
				_serverShutdownInfo = ServerShutdownInfo.CreateEmpty();

				var serverValues = jsonDict["ServerInfo"] as Dictionary<string, object>;

				string statusString = string.Empty;

				if(serverValues.TryGetValue<string>("Status", ref statusString))
				{
					// Only the exact string "Offline" marks the server down; any other value
					// counts as online.
					_serverShutdownInfo.m_online = statusString == "Offline" ? false : true;
				}

				string urlOnAmazon = null;

				if(serverValues.TryGetValue<string>("ServerURL", ref urlOnAmazon))
				{
					// Whitespace is trimmed before the URL is handed to the Elastic Beanstalk
					// client.
					_awsElasticBeanStalk.SetResolvedURL(urlOnAmazon.Trim());
				}

				string timeString = string.Empty;

				if(serverValues.TryGetValue<string>("StartOffline", ref timeString))
				{
					// DateTime.Parse uses the current culture and throws on text it cannot read.
					_serverShutdownInfo.m_shutdownTime = DateTime.Parse(timeString);
				}
			}
		}

		void GetIPInfoCallback(WWW www)
		{
			// Cleared first so a failed request or a missing key leaves an empty code. The event
			// below fires in every case, with an empty string on failure.
			this.m_countryCode = string.Empty;

			if(string.IsNullOrEmpty(www.error))
			{
				var ipInfoDict = JsonReader.Deserialize(www.text) as Dictionary<string, object>;

				object outObj = null;
				
				if(ipInfoDict.TryGetValue("countryCode", out outObj))
				{
					this.m_countryCode = (string)outObj;
				}
			}
			
			if(this.me_onGetCountryCode != null)
			{
				this.me_onGetCountryCode(this.m_countryCode);
			}
		}

		public virtual bool AreAllThirdPartiesLogIn()
		{
			return false;
		}

		public virtual bool IsAnyThirdPartyLogin()
		{
			return false;
		}

		public virtual bool IsIdle()
		{
			return false;
		}

		public virtual bool IsLoginBySystem(ELoginSystem loginType)
		{
			return false;
		}

		public virtual bool IsProfileReadyYet()
		{
			return false;
		}

		public virtual void LogOut(ELoginSystem loginSystem)
		{
			
		}

		/// <summary>
		/// Logging out runs UnregisterLoginToAWS, which raises me_onFinishedGameLogOut.
		/// </summary>
		public virtual void LogOut(bool unbind = false)
		{
			UnregisterLoginToAWS();
		}

		protected virtual void RegisterLoginToAWS()
		{
			
		}

		protected virtual void UnregisterLoginToAWS()
		{
			if(me_onFinishedGameLogOut != null)
			{
				me_onFinishedGameLogOut();
			}
		}

		protected virtual void OnFacebookFinishedLogin(ELoginResult loginResult, ILoginResult fbResult)
		{
			// Only ERROR results are handled here; they go to OnFailedLogIn with the Facebook
			// error text.
			if(loginResult == ELoginResult.ERROR)
			{
				OnFailedLogIn(fbResult.Error);
			}
		}

		protected virtual void OnStartLogIn()
		{
			if(_gameLogInPopUpManager != null)
			{
				_gameLogInPopUpManager.StartLoginPopupSequence();
			}
		}

		private void ResetLogInSystems()
		{

		}

		protected virtual void OnFBInitializeCompleted()
		{

		}

		/// <summary>
		/// Shows the failure popup when a popup manager is set, then raises me_onFailedLogIn.
		/// </summary>
		protected virtual void OnFailedLogIn(string errorMsg)
		{
			if(_gameLogInPopUpManager != null)
			{
                _gameLogInPopUpManager.ShowFailedLogInPopUp(errorMsg);
			}

			ResetLogInSystems();

			
			if(me_onFailedLogIn != null)
			{
				me_onFailedLogIn();
			}
		}

		protected virtual void OnFinishedLogIn(ELoginSystem loginSystem)
		{
			if(me_onFinishedLogIn != null)
			{
				me_onFinishedLogIn(loginSystem);
			}
		}

		/// <summary>
		/// Returns the state to ES_IDLE before notifying listeners, so m_logInInProgress and
		/// m_logInCompleted both read false inside them.
		/// </summary>
		protected virtual void OnFinishedLogOut()
		{
			_loginState = ELoginState.ES_IDLE;

			if(me_onFinishedLogOut != null)
			{
				me_onFinishedLogOut();
			}
		}
		
		protected void OnRegisterLoginWithServer(AWSElasticReponse res)
		{
			if(string.IsNullOrEmpty (res.m_error))
			{
				// The state becomes finished before listeners to me_onFinishedGameLogIn run, so
				// m_logInCompleted is already true inside them.
				_loginState = ELoginState.ES_FINISH_LOGIN;

				if(me_onFinishedGameLogIn != null)
				{
					me_onFinishedGameLogIn();
				}

				// The popup shown depends only on whether the reply JSON has an AlreadyLogin key,
				// not on that key's value.
				if(_gameLogInPopUpManager != null)
				{
					var respDict = JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;

					if(respDict.ContainsKey("AlreadyLogin"))
					{
						_gameLogInPopUpManager.ShowAlreadyLogInPopUp();
					}
					else
					{
						_gameLogInPopUpManager.ShowFinishedLogInPopUp();
					}
				}
			}
			else {
				// A server error takes the same failure path as a Facebook error.
				OnFailedLogIn(res.m_error);
			}
		}

		protected void OnGetProfilePicture(string userID, Texture2D profilePicture)
		{
			if(me_onGetProfilePicture != null)
			{
				me_onGetProfilePicture(userID, profilePicture);
			}
		}

		protected void OnGotUnfullfilledItems()
		{
			if(me_onGotUnfullfilledItems != null)
			{
				me_onGotUnfullfilledItems();
			}
		}

		protected void OnPopupMainLoginPanel()
		{
			if(me_onPopupMainLoginPanel != null)
			{
				me_onPopupMainLoginPanel();
			}
		}
		#endregion
	}

	/// <summary>
	/// Wraps one GET request made through Unity's WWW; StartRequestCoroutine must be run with
	/// StartCoroutine.
	/// </summary>
	public class HTTPRequest
	{
		string _url;
		Action<WWW> _callback;
		
		public HTTPRequest(string url, Action<WWW> callback)
		{
			_url = url;
			_callback = callback;
		}
		
		public virtual IEnumerator StartRequestCoroutine()
		{
			WWW www = null;
			www = new WWW(_url);
			
			yield return www;
			
			if(_callback != null)
			{
				_callback(www);
			}
		}
	}
}
