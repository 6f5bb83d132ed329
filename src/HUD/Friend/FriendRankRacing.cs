/*
 * Places friends' rank markers along a racing track from the online leaderboard scores. After
 * Initialize, Update waits until the player is logged in and scores are ready. It then builds
 * positions once for this week and once for last week, and shows the set matching the leaderboard
 * HUD's current tab. Tab changes swap between the sets without recomputing them. Markers come from
 * a pool of five, so at most five entries show. A logout clears both sets and hides the markers,
 * so the next login rebuilds them.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using System.Collections.ObjectModel;
	using UnityEngine;
	using Fenrivel.Facebook;
	using Fenrivel.Online;


	public class FriendRankRacing : MonoBehaviour {

		/// <summary>
		/// Precomputed rank, picture and local position for one marker.
		/// </summary>
		struct RacingInfo {
			public Int32 m_rank;
			public Texture2D m_profilePicture;
			public Vector3 m_uiPos;
			public RacingInfo( Int32 rank,Texture2D profilePicture,Vector3 uiPos ) {
				m_rank = rank;
				m_profilePicture = profilePicture;
				m_uiPos = uiPos;
			}
		}
		/// <summary>
		/// Minimum track length, in UI units, kept between neighbouring markers.
		/// </summary>
		public Single m_minXDistanceUI = 100.0f;
		/// <summary>
		/// Vertical gap below which two markers on a steep stretch count as overlapping.
		/// </summary>
		public Single m_minYDistanceUI = 150.0f;
		/// <summary>
		/// Fraction of the track left unused; the front marker starts about half of it before the
		/// end.
		/// </summary>
		public Single m_reserveGap = 0.3f;
		public Texture2D m_defaultProfilePicture;
		public FriendRacingRankHUD m_prefabFriendRacingRankHUD;
		public Transform m_parentTransFriendRacingHUD;

		[SerializeField]
		FriendRacingTrack _racingTrack;
		OnlineLeaderboardManager _leaderboardManager;
		FacebookManager _facebookManager;

		Boolean _isInitialize;
		Single _cachTan25Degrees;

		FriendRacingRankHUD[] _friendRacingRankHUDPool;
		FriendLeaderboardHUD _leaderboardHUD;
		RacingInfo[] _thisWeekRacingInfos;
		RacingInfo[] _lastWeekRacingInfos;

		Boolean _isInitializeRacingInfo;

		public FriendRacingTrack m_racingTrack {
			get { return _racingTrack; }
		}

		public void Initialize( FacebookManager facebookManager,FriendLeaderboardHUD leaderboardHUD,OnlineLeaderboardManager leaderboardManager ) {
			_facebookManager = facebookManager;
			_leaderboardManager = leaderboardManager;

			// The track must be measured before Update computes any position on it.
			_racingTrack.Initialize();
			_isInitialize = true;
			_isInitializeRacingInfo = false;
			// tan 25° ≈ 0.466, the width-to-height ratio below which two markers count as stacked
			// vertically.
			_cachTan25Degrees = Mathf.Tan( 25.0f * Mathf.Deg2Rad );
			leaderboardHUD.me_onLeaderboardTimestampChanged += OnLeaderboardTimestampChange;
			_leaderboardHUD = leaderboardHUD;
			CreateFriendRacingRankHUDPool( 5 );
			_facebookManager.me_onFinishedLogOut += OnFacebookLogout;
		}

		void OnLeaderboardTimestampChange( ELeaderboardTimestamp timestamp ) {
			SwitchRacingTrack( timestamp );
		}

		/// <summary>
		/// Example: points 40 apart across and 100 apart up give 0.4 &lt; 0.466, and 100 is below
		/// the default 150, so they are too close. A zero height also counts, whatever the width.
		/// </summary>
		Boolean IsUIPointsTooCloseInVertical( Vector3 a,Vector3 b ) {
			Single width = Mathf.Abs( a.x - b.x );
			Single height = Mathf.Abs( a.y - b.y );
			return ( Mathf.Approximately( height,0.0f ) || width / height < _cachTan25Degrees ) && height < m_minYDistanceUI;
		}

		void CreateFriendRacingRankHUDPool( Int32 count ) {
			_friendRacingRankHUDPool = new FriendRacingRankHUD[count];
			Transform fatherTrans = m_parentTransFriendRacingHUD;
			for( Int32 i = 0;i < count;i++ ) {
				// Each copy is parented under the marker root, reset to unit scale at the origin,
				// and hidden until a set is shown.
				_friendRacingRankHUDPool[i] = GameObject.Instantiate( m_prefabFriendRacingRankHUD ) as FriendRacingRankHUD;
				Transform objectTransform = _friendRacingRankHUDPool[i].transform;
				objectTransform.parent = fatherTrans;
				objectTransform.localScale = Vector3.one;
				objectTransform.localPosition = Vector3.zero;
				objectTransform.gameObject.SetActive( false );
			}
		}

		void RoundUIPosToInt( ref Vector3 input ) {
			input.x = Mathf.Round( input.x );
			input.y = Mathf.Round( input.y );
			input.z = Mathf.Round( input.z );
		}

		void CreateRacingInfos( ReadOnlyCollection<OnlineScoreObj> scores,out RacingInfo[] racingInfos ) {
			// Up to 0.1 of random slack shrinks the space the scores use, so positions vary
			// between builds. With zero scores the result is an empty array.
			Single randomValue = 0.1f * UnityEngine.Random.value;
			Single combinationSpaceForFriendAndPlayer = 1.0f - m_reserveGap - randomValue;
			racingInfos = new RacingInfo[scores.Count];
			// With three or more scores, each entry is placed behind the front position by its
			// share of the score spread, then pushed back to keep minimum spacing from the
			// previous entry.
			if( scores.Count > 2 ) {
				// Score spread between first and last; scores are read as sorted best first, and
				// equal first and last scores give every entry a zero fraction.
				Single scoreSpread = scores[0].m_score - scores[scores.Count-1].m_score;
				// This front position is not changed inside the loop, so each entry's raw position
				// is measured from it. previousUIDistance holds a fraction and follows the last
				// placed entry.
				Single previousNormalizePosDistance = 1.0f - ( 0.5f * m_reserveGap ) - ( randomValue * UnityEngine.Random.value );
				Single previousUIDistance = previousNormalizePosDistance;
				Single percentage = 0.0f;
				Vector3 previousUIPos = Vector3.zero;
				for( Int32 i = 0;i < scores.Count;i++ ) {
					// Example: scores 1000, 600 and 200 give fractions 0, 0.5 and 1. With a
					// reserve gap of 0.3 and slack of 0.05 the space is 0.65, so the raw positions
					// fall 0, 0.325 and 0.65 behind the front.
					percentage = scoreSpread != 0.0f ? ( scores[0].m_score - scores[i].m_score ) / scoreSpread : 0.0f;
					Single normalizePosDistance = previousNormalizePosDistance - ( combinationSpaceForFriendAndPlayer * percentage );
					Single uiDistance = _racingTrack.NormalizedDistanceToUIDistance( previousUIDistance - normalizePosDistance );
					// For the first entry the gap to the front is zero, so with a positive
					// m_minXDistanceUI it is always moved that far back. Later entries move only
					// when they are nearer than that to the previous one. Fractions below 0 are
					// clamped to the track start by the lookup.
					if( uiDistance < m_minXDistanceUI ) {
						normalizePosDistance = previousUIDistance - _racingTrack.UIDistanceToNormalizedDistance( m_minXDistanceUI );
					}
					Vector3 uiPos = _racingTrack.GetBackgroundUIPos( normalizePosDistance );

					// When the step from the previous marker is both steep and short, the entry is
					// placed m_minYDistanceUI of track length behind the previous one instead.
					if( i > 0 && IsUIPointsTooCloseInVertical( uiPos,previousUIPos ) ) {
						normalizePosDistance = previousUIDistance - _racingTrack.UIDistanceToNormalizedDistance( m_minYDistanceUI );
						uiPos = _racingTrack.GetBackgroundUIPos( normalizePosDistance );
					}
					// The previous fraction stored here is the adjusted one, so the spacing chains
					// from entry to entry.
					RoundUIPosToInt( ref uiPos );
					racingInfos[i] = new RacingInfo( scores[i].m_rank,scores[i].m_profilePicture,uiPos );
					previousUIPos = uiPos;
					previousUIDistance = normalizePosDistance;
				}
			} else if( scores.Count == 2 ) {

				// Relative difference of the two scores, clamped to 0..1. Example: 300 and 200
				// give 2 * 100 / 500 = 0.4. A higher second score gives a negative value that
				// clamps to 0, and a zero sum gives 0.
				Single friendScoreRatio = ( (float)scores[0].m_score + (float)scores[1].m_score ) == 0.0f ? 0.0f : 2.0f * ( scores[0].m_score - scores[1].m_score ) / ( (float)scores[0].m_score + (float)scores[1].m_score );
				friendScoreRatio = Mathf.Clamp01( friendScoreRatio );
				// The gap is scaled by a random factor from 0.9 to 1.0 and by the usable space,
				// then raised to at least m_minXDistanceUI of track length.
				Single playerNormalizeDistance = friendScoreRatio * ( 0.1f * UnityEngine.Random.value + 0.9f ) * combinationSpaceForFriendAndPlayer;
				// to prevent these two points become too close, make UI point distance bigger or equal to m_minXDistance
				Single minNormalizeDistanceDistance = _racingTrack.UIDistanceToNormalizedDistance( m_minXDistanceUI );
				if( playerNormalizeDistance < minNormalizeDistanceDistance ) {
					playerNormalizeDistance = minNormalizeDistanceDistance;
				}

				// The first entry lands at a random point between the front position and the point
				// that still leaves room for the gap behind it; the second entry follows that gap
				// behind the first.
				Single friendNormalizeDistance = 1.0f - ( 0.5f * m_reserveGap ) - ( UnityEngine.Random.value * ( combinationSpaceForFriendAndPlayer - playerNormalizeDistance ) );
				Vector3 frienduiPos = _racingTrack.GetBackgroundUIPos( friendNormalizeDistance );
				RoundUIPosToInt( ref frienduiPos );
				Single playerNormalizeDistanceOnUI = friendNormalizeDistance - playerNormalizeDistance;
				Vector3 playeruiPos = _racingTrack.GetBackgroundUIPos( playerNormalizeDistanceOnUI );
				if( IsUIPointsTooCloseInVertical( frienduiPos,playeruiPos ) ) {
					playerNormalizeDistanceOnUI = friendNormalizeDistance - _racingTrack.UIDistanceToNormalizedDistance( m_minYDistanceUI );
					playeruiPos = _racingTrack.GetBackgroundUIPos( playerNormalizeDistanceOnUI );
				}
				RoundUIPosToInt( ref playeruiPos );
				RoundUIPosToInt( ref frienduiPos );
				racingInfos[0] = new RacingInfo( scores[0].m_rank,scores[0].m_profilePicture,frienduiPos );
				racingInfos[1] = new RacingInfo( scores[1].m_rank,scores[1].m_profilePicture,playeruiPos );
			} else if( scores.Count == 1 ) {
				// A single entry sits near mid-track. The integer Random.Range excludes its upper
				// bound, so the fraction is 0.4 or 0.5, and this position is not rounded.
				Vector3 normalizePos = _racingTrack.GetBackgroundUIPos( 0.5f + 0.1f * UnityEngine.Random.Range( -1,1 ) );
				racingInfos[0] = new RacingInfo( scores[0].m_rank,scores[0].m_profilePicture,normalizePos );
			}
		}

		/// <summary>
		/// Clearing the flag lets Update rebuild both sets after the next login.
		/// </summary>
		void OnFacebookLogout() {
			_isInitializeRacingInfo = false;
			_thisWeekRacingInfos = null;
			_lastWeekRacingInfos = null;
			Hide();
		}

		void Hide() {
			for( Int32 i = 0;i < _friendRacingRankHUDPool.Length;i++ ) {
				_friendRacingRankHUDPool[i].gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Any other timestamp leaves the markers as they are. Pool slots past the set's length, or
		/// every slot when the set is null, are hidden.
		/// </summary>
		void SwitchRacingTrack( ELeaderboardTimestamp timestamp ) {
			RacingInfo[] racingInfos = null;
			if( timestamp == ELeaderboardTimestamp.THIS_WEEK ) {
				racingInfos = _thisWeekRacingInfos;
			} else if( timestamp == ELeaderboardTimestamp.LAST_WEEK ) {
				racingInfos = _lastWeekRacingInfos;
			} else {
				return;
			}
			for( Int32 i = 0;i < _friendRacingRankHUDPool.Length;i++ ) {
				if( racingInfos != null && i < racingInfos.Length ) {
					_friendRacingRankHUDPool[i].gameObject.SetActive( true );
					_friendRacingRankHUDPool[i].m_rank = racingInfos[i].m_rank;
					_friendRacingRankHUDPool[i].m_profilePicture = racingInfos[i].m_profilePicture;
					_friendRacingRankHUDPool[i].transform.localPosition = racingInfos[i].m_uiPos;
				} else {
					_friendRacingRankHUDPool[i].gameObject.SetActive( false );
				}
			}
		}

		void Update() {
			if( _isInitialize && !_isInitializeRacingInfo ) {
				// Polled every frame until both conditions hold. The sets are then built once:
				// this week from GetCurrentScores and last week from GetPreviousScores.
				if( _facebookManager.m_isLogin && _leaderboardManager.IsScoreReady() ) {
					_isInitializeRacingInfo = true;
					CreateRacingInfos( _leaderboardManager.GetCurrentScores(),out _thisWeekRacingInfos );
					CreateRacingInfos( _leaderboardManager.GetPreviousScores(),out _lastWeekRacingInfos );
					// Shows whichever week the leaderboard HUD currently has selected.
					SwitchRacingTrack( _leaderboardHUD.m_leaderboardTimestamp );
				}
			}
		}

		void OnDestroy() {
			_facebookManager.me_onFinishedLogOut -= OnFacebookLogout;
		}
	}
}
