using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

using EMTBEvent = Fenrivel.Events.EMTBEvent;
using EMTBEventType = Fenrivel.Events.EMTBEventType;
using EMTBEventClient = Fenrivel.Events.EMTBEventClient;
using EBikeType = Fenrivel.BALE.Data.EPlayerType;

using Facebook.Unity;
using FBRequestError = Fenrivel.Facebook.FBRequestError;

using AWSRequestWithIAP = Fenrivel.AWS.AWSRequestWithIAP;
using AWSQueryMachine = Fenrivel.AWS.AWSQueryMachine;
using AWSElasticBeanStalk = Fenrivel.AWS.AWSElasticBeanStalk;
using AWSElasticReponse = Fenrivel.AWS.AWSElasticReponse;

namespace Fenrivel.Online {
	/// <summary>
	/// OnlineProfilePictureCollection make it easier to request and store profile pictures
	/// 
	/// userID is a string that needs to be pictured.
	/// </summary>
	public class OnlineProfilePictureCollection {
		/// <summary>
		/// A public storage for userID that needed to request
		/// </summary>
		HashSet<string> _idWaitingProfilePictureRequests;

		/// <summary>
		/// A public storage for userID that Error on request
		/// </summary>
		HashSet<string> _idErrorRequest;

		/// <summary>
		/// A dictionary between userID and Profile picture
		/// </summary>
		Dictionary<string, Texture2D> _profilePictureCollection;

		int _profileWidth;
		int _profileHeight;
		GameOnlineManager _gameOnlineManager;
		public OnlineProfilePictureCollection( GameOnlineManager gameOnlineManager ) 
			: this( gameOnlineManager, 64, 64 ) { }

		/// <summary>
		/// Create a new OnlineProfilePictureCollection Manager
		/// </summary>
		/// <param name="profileWidth">Define size of request profile picture</param>
		/// <param name="profileHeight">Define size of request profile picture</param>
		public OnlineProfilePictureCollection( GameOnlineManager gameOnlineManager, int profileWidth, int profileHeight ) {
			_profileWidth					= profileWidth;
			_profileHeight					= profileHeight;
			_idWaitingProfilePictureRequests= new HashSet<string>();
			_idErrorRequest					= new HashSet<string>();
			_profilePictureCollection		= new Dictionary<string, Texture2D>();
			m_isBeingDestroy				= false;
			_gameOnlineManager= gameOnlineManager;

			// Subscribed for the collection's lifetime and never removed, so pictures the manager
			// delivers land in the same dictionary as ones fetched here.
			_gameOnlineManager.me_onGetProfilePicture += OnGetProfilePictureFromGameOnlineManager;

		}

		/// <summary>
		/// on finish all request, almost call becauce of RequestsList is empty.
		/// </summary>
		private Action<OnlineProfilePictureCollection> _onFinishAllRequest;
		/// <summary>
		/// Once Destroy has run, add and remove are silently ignored, so late subscribers never
		/// hold a reference to this object.
		/// </summary>
		public event Action<OnlineProfilePictureCollection> me_onFinishAllRequest {
			add {
				if ( m_isBeingDestroy ) {
					return;
				}

				_onFinishAllRequest += value;
			}

			remove {
				if ( m_isBeingDestroy ) {
					return;
				}

				_onFinishAllRequest -= value;
			}
		}

		/// <summary>
		/// on request profile picture success
		/// </summary>
		private OnResquestProfilePictureSuccess _onResquestProfilePictureSuccess;
		public event OnResquestProfilePictureSuccess me_onResquestProfilePictureSuccess {
			add {
				if ( m_isBeingDestroy ) {
					return;
				}
				
				_onResquestProfilePictureSuccess += value;
			}
			
			remove {
				if ( m_isBeingDestroy ) {
					return;
				}
				
				_onResquestProfilePictureSuccess -= value;
			}
		}

		/// <summary>
		/// on request profilePicture error
		/// </summary>
		private OnRequestProfilePictureError _onRequestProfilePictureError;
		public event OnRequestProfilePictureError me_onRequestProfilePictureError {
			add {
				if ( m_isBeingDestroy ) {
					return;
				}

				_onRequestProfilePictureError += value; 
			}

			remove {
				if ( m_isBeingDestroy ) {
					return;
				}
				
				_onRequestProfilePictureError -= value; 
			}
		}

		/// <summary>
		/// Describes that OnlineProfilePictureCollection is being destroy
		/// this OnlineProfilePictureCollection is just static value and event and 
		/// that's mean all action and event is no longer have effect
		/// so there's no point to use it.
		/// </summary>
		public bool m_isBeingDestroy {
			get;
			private set;
		}

		/// <summary>
		/// Finish all request, meaning RequestsList.Count == 0
		/// </summary>
		public bool m_isFinishAllRequestProfilePicture {
			get {
				if ( m_isBeingDestroy ) {
					return false;
				}

				// True whenever nothing is pending, including before any request was made; an
				// errored request stays in the waiting set, so one failure keeps this false until
				// a retry succeeds.
				return _idWaitingProfilePictureRequests.Count == 0; 
			}
		}

		/// <summary>
		/// Check for userID that is in request.
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public bool IsRequesting( string fbID ) {
			if ( m_isBeingDestroy ) {
				return false;
			}
				
			return _idWaitingProfilePictureRequests.Contains( fbID );
		}

		/// <summary>
		/// Check if not request yet, please call RequestProfilePicture() to request.
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public bool HaveProfilePicture( string fbID ) {
			if ( m_isBeingDestroy ) {
				return false;
			}

			return _profilePictureCollection.ContainsKey( fbID ); 
		}

		/// <summary>
		/// Add a profile pic that already have to the dictionary.
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="profilePicture"></param>
		public void AddProfilePicture( string userID, Texture2D profilePicture ) {

			// Overwrites any texture already stored for this id without destroying it, and works
			// even after Destroy, when the dictionary is null.
			_profilePictureCollection[ userID ] = profilePicture;
			return;
		}

		/// <summary>
		/// Try to get Profile texture with userID, return true/false 
		/// </summary>
		/// <param name="userID">userID which you wants to get profile pic for.</param>
		/// <param name="texture2D">Profile pic which you want to get</param>
		/// <returns></returns>
		public bool TryGetProfilePicture( string fbID, out Texture2D profilePicture ) {
			if ( m_isBeingDestroy ) {
				profilePicture = null;
				return false;
			}

			return _profilePictureCollection.TryGetValue( fbID, out profilePicture );
        }

		/// <summary>
		/// Request Profile picture immediately 
		/// </summary>
		/// <param name="userID"></param>
		public void RequestProfilePicture( string fbID ) {
			// Does nothing before login completes; the id is not queued, so the caller must
			// request again after login.
			if ( m_isBeingDestroy || !_gameOnlineManager.m_logInCompleted ) {
				return;
			}

			// Ids already cached are skipped, but ids still waiting are not, so calling twice
			// before the reply arrives starts two requests.
			if ( !_profilePictureCollection.ContainsKey( fbID ) ) {
				_idWaitingProfilePictureRequests.Add( fbID );

				var profilePicRequest = Fenrivel.Facebook.Request.FBRequestFactory.BuildFBRequestProfilePicture( _gameOnlineManager.m_facebookManager, _profileWidth, _profileHeight, fbID, OnFinishLoadProfilePicture );
				
				var handle = new Fenrivel.Facebook.FBAutomateRequestHandle();
				// The profile info request runs alongside the picture request; its result does not
				// affect the waiting set or the cached picture.
				var profileInfoRequest = new Fenrivel.Facebook.Request.FBRequestProfileInfo( _gameOnlineManager.m_facebookManager, fbID, handle );
				handle.me_onSuccessRequest = OnProfileRequestSuccess;
				
				profilePicRequest.StartRequest();
				profileInfoRequest.StartRequest();
				return;
			}

			return;
		}

		private void OnProfileRequestSuccess( IGraphResult result, IDictionary<string, object> dict ) {
			String first_name;
			String last_name;
			String email;
			
			// The values read here are local only and dropped when the method returns.
			Utilities.TryGetValue( dict, "first_name",	out first_name	);
			Utilities.TryGetValue( dict, "last_name",	out last_name	);
			Utilities.TryGetValue( dict, "email",		out email		);
		}

		/// <summary>
		/// Request still having error, need t be retry
		/// </summary>
		public void RetryRequestThatHaveError() {
			// Each retry goes through RequestProfilePicture, so ids that gained a picture
			// meanwhile are skipped, and nothing is sent while logged out; the error set is
			// cleared in both cases.
			foreach ( string fbid in _idErrorRequest ) {
				RequestProfilePicture( fbid );
			}

			_idErrorRequest.Clear();
			return;
		}

		void OnGetProfilePictureFromGameOnlineManager( string userID, Texture2D profilePicture ) {
			if ( m_isBeingDestroy ) {
				return;
			}

			_profilePictureCollection[ userID ] = profilePicture;
		}
		/// <summary>
        /// on finish profilePicture call back
        /// </summary>
        /// <param name="error">nullable facebook request error if any</param>
        /// <param name="userID">user id that request esk</param>
        /// <param name="profilePicture">profilePicture, if any</param>
        void OnFinishLoadProfilePicture( FBRequestError? error, string userID, Texture2D profilePicture ) {
			if ( m_isBeingDestroy ) {
				// A reply arriving after Destroy still owns a new texture, which would otherwise
				// never be released.
				GameObject.Destroy( profilePicture );
				return;
			}

			if ( error == null ) {
				// Removed before the events fire so a handler reading
				// m_isFinishAllRequestProfilePicture sees the updated count.
				_idWaitingProfilePictureRequests.Remove( userID );
				_profilePictureCollection[ userID ] = profilePicture;

				if ( _onResquestProfilePictureSuccess != null ) {
					_onResquestProfilePictureSuccess( this, userID, profilePicture );
				}

				// Fires once per success that empties the waiting set, so it can fire more than
				// once over the collection's life.
				if ( m_isFinishAllRequestProfilePicture && _onFinishAllRequest != null ) {
					_onFinishAllRequest( this );
				}

			} else if ( _onRequestProfilePictureError != null ) {
					// The id is recorded for retry only when an error handler is subscribed; with
					// none, the failure is dropped and the id stays in the waiting set.
					_idErrorRequest.Add( userID );
	 				_onRequestProfilePictureError( this, userID, (FBRequestError)error );
			}

			return;
		}

		/// <summary>
		/// Assertion for test performance purpose 
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		void Assert() {
		}

		public void Destroy() {
			if ( m_isBeingDestroy ) {
				return;
			}

			// Set first so the event accessors and queries turn into no-ops before the containers
			// become null.
			m_isBeingDestroy = true;

			_idWaitingProfilePictureRequests.Clear();
			if ( _profilePictureCollection.Count > 0 ) {
				// Every cached texture is destroyed, including ones added through
				// AddProfilePicture or from the manager, so callers must not keep using them.
				foreach ( var eachTexture in _profilePictureCollection.Values ) {
					GameObject.Destroy( eachTexture );
				}
			}

			_onFinishAllRequest				= null;
			_onRequestProfilePictureError	= null;
			_onResquestProfilePictureSuccess= null;
			_profilePictureCollection.Clear();
			_profilePictureCollection		= null;
			_idWaitingProfilePictureRequests= null;
		}
	}

	/// <summary>
	/// OnlineScoreObj is a simple structure that store online score data
	/// </summary>
	public struct OnlineScoreObj{
		private int _score;
		private int _rank;
		private string _userID;
		private string _userName;
		private Texture2D _profilePicture;

		public OnlineScoreObj( int score , int rank , string userID , string userName , Texture2D profilePicture ) {
			_rank			= rank;
			_score			= score;
			_userID			= userID;
			_userName		= userName;
			_profilePicture = profilePicture;
		}

		public int m_score{
			get{
				return _score;
			}
		}

		public int m_rank{
			get{
				return _rank;
			}
		}

		public string m_userID {
			get{
				return _userID;
			}
		}

		public string m_userName {
			get {
				return _userName;
			}
		}

		public Texture2D m_profilePicture {
			get {
				return _profilePicture;
			}
		}

		public OnlineScoreObj CloneWithNewUserName( string userName ) {
			return new OnlineScoreObj( _score, _rank, _userID, userName, _profilePicture );
		}

		public OnlineScoreObj CloneWithNewProfilePicture( Texture2D newProfilePicture ) {
			return new OnlineScoreObj( _score, _rank, _userID, _userName, newProfilePicture );
		}

		public OnlineScoreObj CloneWithNewScore( int newScore ) {
			return new OnlineScoreObj( newScore, _rank, _userID, _userName, _profilePicture );
		}

		public OnlineScoreObj CloneWithNewRank( int newRank ) {
			return new OnlineScoreObj( _score, newRank, _userID, _userName, _profilePicture );
		}

		/// <summary>
		/// If all variable is the value of Struct:OnlineScoreObj  
		/// : This will mean it doesn't have value / instance 
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty() {
			// A default-constructed struct passes this check, and so does a real entry with rank
			// 0, score 0 and no id, name or picture.
			return _rank == 0 && _score == 0 && string.IsNullOrEmpty( _userID ) && string.IsNullOrEmpty( _userName ) && _profilePicture == null;
		}
	}

	/// <summary>
	/// Keeps track the iap item that require to be allocated using CPI
	/// items queries from the server 
	/// </summary>
	public struct UnfullfilledItemInfo{
		public string	m_packageName;
		public string	m_transactionID;
		public int		m_quantity;
		public bool		m_used;

		public UnfullfilledItemInfo( string packageName, string transactionID, int quantity ) {
			m_packageName	= packageName;
			m_transactionID	= transactionID;
			m_quantity		= quantity;
			m_used			= false;
		}
	}

	/// <summary>
	/// SeaGameOnlineManager is in charged to connect the game log in system
	/// which are Facebook based on login and CPI/GoPlay based login
	/// </summary>
	public class SeaGameOnlineManager : GameOnlineManager {
		private Fenrivel.Facebook.FacebookManager _facebookManager;
		private GoPlay.GoPlayManager _goPlayManager;

		public SeaGameOnlineManager() {

		}

		public override Fenrivel.Facebook.FacebookManager m_facebookManager {
			get {
				return _facebookManager;
			}
		}

		public GoPlay.GoPlayManager m_goPlayManager {
			get {
				return _goPlayManager;
			}
		}

		/// <summary>
		/// Once it is award IAP item, need to allocate in CPI server by iterating thru the m_unfullfilledItemList
		/// </summary>
		public List<UnfullfilledItemInfo> m_unfullfilledItemList {
			get {
				// Returns the GoPlay manager's own list, so changes made through this property
				// change its state directly.
				return m_goPlayManager.m_unfullfilledItemList;
			}
		}

		public override string m_gameUserID{
			get{
				// The game server id comes only from GoPlay; a Facebook-only login yields null
				// here.
				if ( m_goPlayManager.IsLogIn() ) {
					return m_goPlayManager.m_userIDForGameServer;
				}

				return null;
			}
		}

		void Awake(){
			// Both managers are added in Awake so Start can subscribe to their events before
			// base.Start runs.
			_goPlayManager	=  this.gameObject.AddComponent<Fenrivel.GoPlay.GoPlayManager>();
			_facebookManager=  this.gameObject.AddComponent<Fenrivel.Facebook.FacebookManager>();
		}

		protected override void Start() {
			_goPlayManager.me_onStartLogIn				+= OnStartLogIn;
			_goPlayManager.me_onFailedLogIn 			+=  this.OnFailedLogIn;
			_goPlayManager.me_onFinishedLogIn			+=  this.OnFinishedLogIn;
			_goPlayManager.me_onFinishedLogOut			+= OnFinishedLogOut;
			_goPlayManager.me_onGetProfilePicture		+= OnGetProfilePicture;
			_goPlayManager.me_onGotUnfullfilledItems	+= OnGotUnfullfilledItems;
			_goPlayManager.me_onPopupMainLoginPanel		+= OnPopupMainLoginPanel;

			_facebookManager.me_onStartLogIn 			+= OnStartLogIn;
			_facebookManager.me_onFinishedLogIn			+=  this.OnFinishedLogIn;
			_facebookManager.me_onFinishedLogOut		+= OnFinishedLogOut;
			_facebookManager.me_onInitializeCompleted	+=  this.OnFBInitializeCompleted;
			_facebookManager.me_onFacebookLogin			+= OnFacebookFinishedLogin;
			base.Start();
		}

		public override bool AreAllThirdPartiesLogIn() {
			return _goPlayManager.IsLogIn() && _facebookManager.m_isLogin;
		}

		public override bool IsAnyThirdPartyLogin(){
			return _goPlayManager.IsLogIn() || _facebookManager.m_isLogin;
		}

		/// <summary>
		/// Check to see whether there is an incompleted session with 
		/// CPI and Facebook
		/// </summary>
		/// <returns></returns>
		public override bool IsIdle() {
			return !_goPlayManager.HasLogInSession() && !_facebookManager.m_isLogin;
		}

		public override bool IsLoginBySystem( ELoginSystem loginType ) {
			if ( loginType == ELoginSystem.ELS_FACEBOOK ) {
				return _facebookManager.m_isLogin;
			} else if ( loginType == ELoginSystem.ELS_GOPLAY ) {
				return _goPlayManager.IsLogIn();
			}

			return false;
		}

		//Also does check profile reay yet for goplay and fb since facebook data will be obsolete
		public override bool IsProfileReadyYet() {
			// GoPlay login alone counts as ready, even while the Facebook profile is not loaded.
			return _facebookManager.m_isProfileReadyYet || _goPlayManager.IsLogIn();
		}

		public override void LogOut( ELoginSystem loginSystem ) {
			if ( loginSystem == ELoginSystem.ELS_GOPLAY ) {
				_goPlayManager.LogOut();
			} else if ( loginSystem == ELoginSystem.ELS_FACEBOOK ) {
				_facebookManager.Logout();
			}

		}

		public override void LogOut(bool unbind = false) {
			// Always passes false to the base; unbind only decides whether the Facebook access
			// token is handed to the GoPlay logout.
			base.LogOut( false );

			if ( _facebookManager.m_isLogin ) {
				// GoPlay is logged out before Facebook so the Facebook token is still available to
				// pass.
				_goPlayManager.LogOut( unbind ? _facebookManager.m_AccessToken : null );
				_facebookManager.Logout();
			} else {
				_goPlayManager.LogOut();
			}

		}

		/// <summary>
		/// Make a request to query the unfullfilled IAP items to be re-allocated using CPI system
		/// i.e. if paid in the game and there is an error allocating item, then this need to call and 
		/// reallocate the item
		/// </summary>
		public bool RequestUnfullfilledItems() {
			if ( _goPlayManager.IsLogIn() ) {
				_goPlayManager.RequestUnfullfilledExchanges();
				return true;
			}

			return false;
		}

		public override string GetUserName() {
			if ( _goPlayManager.IsLogIn() ) {
				return _goPlayManager.m_userProfile.NickName;
			}

			if ( _facebookManager.m_isLogin ) {
				return _facebookManager.m_userProfileName;
			}

			return base.GetUserName();
		}

		public override Texture2D GetUserPicture() {
			if ( _goPlayManager.IsLogIn() ) {
				return _goPlayManager.m_profilePicture;
			}

			if ( _facebookManager.m_isLogin ) {
				return _facebookManager.m_userProfilePicture;
			}

			return null;
		}

		public override string m_gameID {
			get {
				return _goPlayManager.m_gameID;
			}
		}

		public override string m_secondGameUserID {
			get {
				if ( _facebookManager.m_isLogin ) {
					return _facebookManager.m_UserID;
				}

				return base.m_secondGameUserID;
			}
		}

		public override string GetSessionToken() {
			if ( _goPlayManager.IsLogIn() ) {
				return _goPlayManager.m_userSessionID;
			}

			return base.GetSessionToken();
		}

		public override string GetSecondSessionToken() {
			if ( _facebookManager.m_isLogin ) {
				return _facebookManager.m_AccessToken;
			}

			return null;
		}

		/// <summary>
		/// Requests to fullfill exchange item means confirm to the game backend server that the item has been allocated i.e. BEG given to player 
		/// </summary>
		/// <param name="transactionID">Transaction ID.</param>
		public void RequestToFullFillExchangeItem( string transactionID ) {
			m_goPlayManager.RequestToFullfillExchangeItem( transactionID );
		}

		/// <summary>
		/// Initiates the regist login with S3 first party server , sends give user ID, session ID
		/// </summary>
		protected override void RegisterLoginToAWS(){
			// Registration requires a GoPlay login; a Facebook-only session sends nothing.
			if ( _goPlayManager.IsLogIn() ) {
				Dictionary<string, string> data = new Dictionary<string, string>();
				data.Add( "user_id"			, m_gameUserID );
				data.Add( "access_token"	, GetSessionToken() );

				// The second id and token are sent only while Facebook is logged in, since
				// m_secondGameUserID falls back to the base value otherwise.
				if ( m_secondGameUserID != null ) {
					data.Add( "second_user_id"		, m_secondGameUserID );
					data.Add( "second_access_token"	, GetSecondSessionToken() );
				}

				_awsElasticBeanStalk.API( "/registerLogin", data
								, OnRegisterLoginWithServer );
			}
		}

		protected override void UnregisterLoginToAWS(){

			if ( m_goPlayManager.IsLogIn() ) {
				Dictionary<string, string> data = new Dictionary<string, string>();
				data.Add( "user_id"			, m_gameUserID );
				data.Add( "access_token"	, GetSessionToken() );


				if ( m_secondGameUserID != null ) {
					data.Add( "second_user_id"		, m_secondGameUserID );
					data.Add( "second_access_token"	, GetSecondSessionToken() );
				}
				
				// No callback is given, so the outcome of unregistering is not observed.
				_awsElasticBeanStalk.API( "/unregisterLogin", data
								, null );
			}

			base.UnregisterLoginToAWS();
		}

		/// <summary>
		/// Whenever one of the log in system successed
		/// </summary>
		/// <param name="loginSystem">Login system.</param>
		protected override void OnFinishedLogIn( ELoginSystem loginSystem ) {
			base.OnFinishedLogIn( loginSystem );

			//Just check if all third parties are log and 
			//the current thrid part is goplay which already means that the user is... 
			//logged in
			if (AreAllThirdPartiesLogIn() || loginSystem == ELoginSystem.ELS_GOPLAY) {
				RegisterLoginToAWS();
			} else if ( loginSystem == ELoginSystem.ELS_FACEBOOK ) {
				_goPlayManager.LoginWithFacebook( _facebookManager.m_AccessToken );
			}
		}

		/// <summary>
		/// FB module has finish initializing itself
		/// 
		/// also if it detects session ticket for both CPI and FB
		/// it means both third parties are already login a few minutes ago
		/// We only need to start communicate with AWS to register the login
		/// </summary>
		protected override void OnFBInitializeCompleted() {
			Debug.Log("SeaGameOnlineManager:OnFBInitializeCompleted GoPlay=" + _goPlayManager.HasLogInSession() + "  FB=" + _facebookManager.m_isLogin);

			// Both branches do the same thing: any saved GoPlay session loads the GoPlay profile
			// whether or not Facebook is logged in.
			if ( _facebookManager.m_isLogin && _goPlayManager.HasLogInSession() ) {
				Debug.Log("SeaGameOnlineManager:OnFBInitializeCompleted 2");
				_goPlayManager.StartGetProfile();
			} else if (_goPlayManager.HasLogInSession() && !_facebookManager.m_isLogin) {
				Debug.Log("SeaGameOnlineManager:OnFBInitializeCompleted 3");
				_goPlayManager.StartGetProfile();
			}
		}

		/// <summary>
		/// On the resolve server status finished.
		/// </summary>
		/// <param name="jsonText">Json text.</param>
		protected override void OnResolveServerStatusFinished( string jsonText ) {
			base.OnResolveServerStatusFinished( jsonText );

			// Covers the case where login finished before the server status was known.
			if ( IsServerOnline() && AreAllThirdPartiesLogIn() ) {
				RegisterLoginToAWS();
			}
		}

		/// <summary>
		/// On failed log in with third party.
		/// </summary>
		/// <param name="errorMsg">Error message.</param>
		protected override void OnFailedLogIn( string errorMsg ) {
			// Checks the SDK's own state rather than m_isLogin, so a half-finished Facebook login
			// is also undone.
			if ( FB.IsLoggedIn ) {
				LogOut( false );
			}

			// GoPlay is always logged out on failure so neither system is left signed in alone.
			if ( _goPlayManager != null ) {
				_goPlayManager.LogOut();
			}

			base.OnFailedLogIn( errorMsg );
		}
	}

	/// <summary>
	/// Standard game online manager, it only communicate with standard facebook login
	/// Similar with SeaGameOnline Manager
	/// </summary>
	public class StandardGameOnlineManager : GameOnlineManager {
		Fenrivel.Facebook.FacebookManager _facebookManager;

		public StandardGameOnlineManager() {

		}

		public override Fenrivel.Facebook.FacebookManager m_facebookManager {
			get {
				return _facebookManager;
			}
		}

		public override string m_gameUserID {
			get {
				if ( m_facebookManager.m_isLogin ) {
					return m_facebookManager.m_UserID;
				}

				return null;
			}
		}

		void Awake() {
			_facebookManager =  this.gameObject.AddComponent<Fenrivel.Facebook.FacebookManager>();
		}

		protected override void Start() {
			_facebookManager.me_onStartLogIn 		+= OnStartLogIn;
			_facebookManager.me_onFinishedLogIn		+=  this.OnFinishedLogIn;
			_facebookManager.me_onFinishedLogOut	+= OnFinishedLogOut;
			_facebookManager.me_onInitializeCompleted+= OnFBInitializeCompleted;
			_facebookManager.me_onFacebookLogin		+= OnFacebookFinishedLogin;
			base.Start();
		}

		public override bool AreAllThirdPartiesLogIn() {
			return _facebookManager.m_isLogin;
		}

		public override bool IsAnyThirdPartyLogin() {
			return _facebookManager.m_isLogin;
		}

		/// <summary>
		/// Check to see whether any session was detected for third party
		/// It is techniquely idle, not no third party log in
		/// </summary>
		/// <returns></returns>
		public override bool IsIdle() {
			return !_facebookManager.m_isLogin;
		}

		public override bool IsLoginBySystem( ELoginSystem loginType ) {
			if ( loginType == ELoginSystem.ELS_FACEBOOK ) {
				return _facebookManager.m_isLogin;
			}

			return false;
		}

		public override bool IsProfileReadyYet() {
			return _facebookManager.m_isProfileReadyYet;
		}

		public override void LogOut( ELoginSystem loginSystem ) {
			if ( loginSystem == ELoginSystem.ELS_FACEBOOK ) {
				_facebookManager.Logout();
			}
		}

		public override void LogOut( bool unbind = false ) {
			base.LogOut( false );

			if ( _facebookManager.m_isLogin ) {
				_facebookManager.Logout();
			}
		}

		public override string GetUserName() {

			if ( _facebookManager.m_isLogin ) {
				return _facebookManager.m_userProfileName;
			}

			return base.GetUserName();
		}

		public override Texture2D GetUserPicture() {
			if ( _facebookManager.m_isLogin ) {
				return _facebookManager.m_userProfilePicture;
			}

			return null;
		}

		public override string GetSessionToken() {
			if ( m_facebookManager.m_isLogin ) {
				return m_facebookManager.m_AccessToken;
			}

			// Returns an empty string rather than null when logged out.
			return string.Empty;
		}

		protected override void RegisterLoginToAWS(){
			if ( m_facebookManager.m_isLogin ) {
				Dictionary<string, string> data = new Dictionary<string, string>();
				data.Add( "user_id"			, m_gameUserID );
				data.Add( "access_token"	, GetSessionToken() );

				_awsElasticBeanStalk.API( "/registerLogin", data
					, OnRegisterLoginWithServer );
			}
		}

		protected override void UnregisterLoginToAWS() {
			if ( m_facebookManager.m_isLogin ) {
				Dictionary<string, string> data = new Dictionary<string, string>();
				data.Add( "user_id"			, m_gameUserID );
				data.Add( "access_token"	, GetSessionToken() );
				
				_awsElasticBeanStalk.API( "/unregisterLogin", data
					, null );
			}

			base.UnregisterLoginToAWS();
		}

		protected override void OnFinishedLogIn( ELoginSystem loginSystem ) {
			base.OnFinishedLogIn( loginSystem );

			// Only a Facebook login exists for this manager, so it registers right away.
			if ( loginSystem == ELoginSystem.ELS_FACEBOOK ) {
				RegisterLoginToAWS();
			}
		}

		protected override void OnFailedLogIn( string errorMsg ) {
			if ( FB.IsLoggedIn ) { 
				LogOut( false );
			}

			base.OnFailedLogIn( errorMsg );
		}
	}
}
