/*
 * Sets up the friend screen. Start fetches the online and leaderboard managers from the
 * application factory and initializes the popup manager, leaderboard HUD, rank racing and add
 * button, then disables this component. The Facebook handlers switch between the login and logout
 * buttons and tint the background grey after a logout and white after a successful login.
 */
namespace Fenrivel.HUD.Friend {
	using UnityEngine;
	using Fenrivel.Factory;
	using Fenrivel.HUD.Online;
	using Fenrivel.Online;
	using Fenrivel.Facebook;
	using global::Facebook.Unity;

	public class FriendRootHUD : MonoBehaviour {

		public PopupManager m_popUpManager;
		public FriendLeaderboardHUD m_friendLeaderboardHUD;
		public FriendAddButton m_friendAddButton;
		public FriendRankRacing m_friendRankRacing;
		public ButtonCallBack m_facebookLoginCallback;
		public UIImageButton m_facebookLoginImageButton;
		public ButtonCallBack m_facebookLogoutCallback;
		public UIImageButton m_facebookLogoutImageButton;
		public UIWidget m_background;
		public Color32 m_backgroundLogoutColor = new Color32( 128,128,128,255 );
		public Color32 m_backgroundLoginColor = new Color32( 255,255,255,255 );

		OnlineLeaderboardManager _leaderboardManager;
		GameOnlineManager _gameOnlineManager;
		GameLogInPopupManager _gameLogInPopupManager;
		

		void Start() {
			_gameOnlineManager = ApplicationFactory.GetGameOnlineManager();

			_leaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();


			m_popUpManager.Initialize();
			// The leaderboard HUD is initialized before the rank racing, which subscribes to its
			// timestamp event and reads its selected tab.
			m_friendLeaderboardHUD.Initialize( _gameOnlineManager,_leaderboardManager );
			m_friendRankRacing.Initialize( _gameOnlineManager.m_facebookManager,m_friendLeaderboardHUD,_leaderboardManager );
			m_friendAddButton.Initialize( _gameOnlineManager.m_facebookManager );
			// Start runs only once, so disabling the component does not undo this set-up.
			enabled = false;
		}

		void OnFacebookLogoutPress( bool isPress ) {
			// Acts only on release, when isPress is false.
			if( !isPress ) {
				m_facebookLoginImageButton.gameObject.SetActive( true );
				m_facebookLogoutImageButton.gameObject.SetActive( false );
				m_background.color = m_backgroundLogoutColor;
			}
		}
		void OnFacebookLoginPress( bool isPress ) {
			if( !isPress ) {
			}
		}
		void OnFacebookLoginResult( ELoginResult loginResult,FacebookDelegate<ILoginResult> resultCallback ) {
		}
		void OnFacebookLoginHUDResult( EFBLoginResult loginResult ) {
			// Only a successful login changes the look; the login button is left as it was.
			if( loginResult == EFBLoginResult.SUCCESS ) {
				m_facebookLogoutImageButton.gameObject.SetActive( true );
				m_background.color = m_backgroundLoginColor;
			}
		}
		void OnDestroy() {
		}
	}
}
