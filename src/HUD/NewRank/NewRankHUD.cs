/*
 * Builds the rank-up screen. It loads the player's new and earlier leaderboard entries and the
 * full score list, or a fixed seven-entry list when not logged in. It then finds which entries the
 * new score passed and spawns up to _totalShowFriends badges for them at the _friendPos slots. The
 * badges and the player badge go to RankDropDownExplosionManager. When its drop-and-explode
 * sequence reports completion, the screen shakes and NewRankInfoHUD appears, whose next button
 * loads the main menu. Start must run InitializeRankHUD before StartPlay, because StartPlay relies
 * on the player badge handed over through Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.Online;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewRank
{
    using Camera = UnityEngine.Camera;
    public class NewRankHUD : MonoBehaviour
    {
        [SerializeField]
        private Texture2D _defaultProfilePicture;



        [SerializeField]
        private Transform _parentTransform;

        [SerializeField]
        private int _totalShowFriends = 5;

        [SerializeField]
        private PlayerNewRankHUD _rankHUDPrefab;

        [SerializeField]
        private PlayerNewRankHUD _playerRankHUD;

        [SerializeField]
        private RankDropDownExplosionManager _explosionManager;

        [SerializeField]
        private AnimationCurve _buttonScaleCurve;

        [SerializeField]
        private UIRoot _uiRoot;

        [SerializeField]
        private Camera _camera;

        [SerializeField]
        private UIShake _shake;

        [SerializeField]
        private NewRankInfoHUD _newRankInfoHUD;

        /// <summary>
        /// Badge i takes the local position of slot i, so this array must be at least as long as
        /// the badge array.
        /// </summary>
        [SerializeField]
        private Transform[] _friendPos;

        private OnlineLeaderboardManager _facebookLeaderboardManager;
        private FacebookManager _facebookManager;

        /// <summary>
        /// The player's new entry. Its score bounds the passed range from above, and its name, rank
        /// and picture feed the info panel.
        /// </summary>
        private OnlineScoreObj _currentScore;
        private OnlineScoreObj _oldScore;
        /// <summary>
        /// The index scans treat this list as ordered from highest to lowest score, as the fixed
        /// list below is.
        /// </summary>
        private ReadOnlyCollection<OnlineScoreObj> _scores;

        void Start()
        {
            _facebookManager = ApplicationFactory.GetFacebookManager();
            _facebookLeaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();

            if (_facebookManager.m_isLogin)
            {
                // Value throws if the current user has no score on the board listed below, so a
                // logged-in player is assumed to have one.
                _currentScore = _facebookLeaderboardManager.GetCurrentUserScore(_facebookLeaderboardManager.m_leaderboardType == ELeaderboardType.FB_WEEKLY ? ELeaderboardTimestamp.THIS_WEEK : ELeaderboardTimestamp.GLOBAL_THIS_MONTH).Value;
                _scores = _facebookLeaderboardManager.GetCurrentScores();

                OnlineScoreObj? previousResult = _facebookLeaderboardManager.GetPreviousUserScore(ELeaderboardTimestamp.THIS_WEEK);
                if(previousResult.HasValue)
                {
                    _oldScore = previousResult.Value;
                }
                else
                {
                    // With no earlier entry, the player counts as starting from score 0 at a rank
                    // equal to the list length. This means the passed range runs down to the
                    // bottom of the list.
                    _oldScore = new OnlineScoreObj(
                        0,
                        _scores.Count,
                        _currentScore.m_userID,
                        _currentScore.m_userName,
                        _currentScore.m_profilePicture);
                }
            }
            else
            {
                // Not logged in: seven fixed entries ranked 1 to 7. The player is the second entry
                // (score 100), rising from an old score of 0.
                List<OnlineScoreObj> testScores = new List<OnlineScoreObj>();
                testScores.Add(new OnlineScoreObj(5000, 1, "Test1", "Test1", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(100, 2, "Test2", "Test2", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(5, 3, "Test3", "Test3", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(5, 4, "Test4", "Test4", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(5, 5, "Test5", "Test5", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(0, 6, "Test6", "Test6", _defaultProfilePicture));
                testScores.Add(new OnlineScoreObj(0, 7, "Test7", "Test7", _defaultProfilePicture));
                
                _currentScore = testScores[1];
                _oldScore = new OnlineScoreObj(0, 2, "Test2", "Test", _defaultProfilePicture);
                _scores = new ReadOnlyCollection<OnlineScoreObj>(testScores);
                
            }

            // Computes the passed range, fills the info panel and spawns the badges. This has to
            // happen before StartPlay, because it gives the explosion manager its player and
            // friend badges.
            InitializeRankHUD(_currentScore, _oldScore, _scores,
                                _parentTransform, _friendPos, _rankHUDPrefab, _playerRankHUD, _uiRoot, _camera,
                                ref _newRankInfoHUD, ref _explosionManager);

            

            // The handlers go straight onto the buttons' m_OnPress, so they receive both the press
            // (true) and the release (false).
            _newRankInfoHUD.me_NextButtonPress += OnNextButtonPress;
            _newRankInfoHUD.me_BragButtonPress += OnBragButtonPress;

            _explosionManager.StartPlay();
            // Subscribing after StartPlay still catches the event. The explosion fires from the
            // drop's Update on a later frame, not inside StartPlay.
            _explosionManager.me_onFinishExplosion += OnFinishExplosion;

        }

        private void OnNextButtonPress(bool isPressed)
        {
            if(!isPressed)
            {
                Application.LoadLevel(SceneCollection.NewMainMenuScene);
            }
        }

        private void OnBragButtonPress(bool isPressed)
        {

        }

        private void OnFinishExplosion()
        {
            // Unsubscribes first, so the shake and panel reveal run only once.
            _explosionManager.me_onFinishExplosion -= OnFinishExplosion;
            _shake.Shake();
            _newRankInfoHUD.Show();
        }

        /// <summary>
        /// Produces four indices into the list, each -1 when nothing matches. The scans read the
        /// _currentScore, _oldScore and _scores fields, which hold the same values Start passes in.
        /// </summary>
        private void GetRankIndex(OnlineScoreObj currentScore, OnlineScoreObj oldScore, ReadOnlyCollection<OnlineScoreObj> scores,
                                    out int nextRankIndex, out int previousRankIndex, out int firstSurpassFriendRankIndex, out int lastSurpassFriendRankIndex)
        {
            // -1 means not found. Once an index leaves -1 it is not touched again, so the first
            // hit in scan direction wins.
            nextRankIndex = -1;
            previousRankIndex = -1;
            firstSurpassFriendRankIndex = -1;
            lastSurpassFriendRankIndex = -1;

            // The backward scan finds the lowest-placed entry that still beats the new score
            // (nextRankIndex) and the lowest-placed entry at or above the old score
            // (lastSurpassFriendRankIndex). In the sample data last = 6 (0 <= 0 first at index 6).
            for(int i = _scores.Count - 1; i >= 0 ; i--)
            {
                if(nextRankIndex == -1)
                {
                    if(_currentScore.m_score < _scores[i].m_score)
                    {
                        nextRankIndex = i;
                    }
                }

                if(lastSurpassFriendRankIndex == -1)
                {
                    if (_oldScore.m_score <= _scores[i].m_score)
                    {
                        lastSurpassFriendRankIndex = i;
                    }
                }

                //Found everything
                if(lastSurpassFriendRankIndex != -1 && nextRankIndex != -1)
                {
                    break;
                }
            }

            // The forward scan finds the highest-placed entry the new score now beats
            // (firstSurpassFriendRankIndex; 2 in the fixed list, since 100 > 5). It also finds the
            // highest-placed other player below the old score. With an old score of 0 no entry is
            // lower, so previousRankIndex stays -1 and the loop runs to the end.
            for(int i = 0; i < _scores.Count; i++)
            {
                if(previousRankIndex == -1)
                {
                    if(_oldScore.m_score > _scores[i].m_score)
                    {
                        // Skips the player's own entry, so previousRankIndex can only point at
                        // someone else.
                        if(_oldScore.m_userID != _scores[i].m_userID)
                        {
                            previousRankIndex = i;
                        }
                    }
                }

                if(firstSurpassFriendRankIndex == -1)
                {
                    if (_currentScore.m_score > _scores[i].m_score)
                    {
                        firstSurpassFriendRankIndex = i;
                    }
                }

                //Found Everything
                if(firstSurpassFriendRankIndex != -1 && previousRankIndex != -1)
                {
                    break;
                }
            }
        }

        private PlayerNewRankHUD CreateFriendNewRankHUD(PlayerNewRankHUD prefab, Transform parentTransform, OnlineScoreObj score)
        {
            PlayerNewRankHUD friendRankHUD = Instantiate(prefab) as PlayerNewRankHUD;
            Transform fRankTranf = friendRankHUD.transform;
            // Assigning parent keeps the world transform, so local position and scale are reset to
            // the parent origin and unit scale. AssignRandomPosition moves the badge later.
            fRankTranf.parent = parentTransform;
            fRankTranf.localPosition = Vector3.zero;
            fRankTranf.localScale = Vector3.one;
            friendRankHUD.m_profilePicture = score.m_profilePicture;
            friendRankHUD.m_rank = score.m_rank;
            return friendRankHUD;
        }

        private void AssignRandomPosition(PlayerNewRankHUD[] friendRankHUD, Transform[] friendPos)
        {
            // Badges go to the slots in index order. m_cachTransform is already set, because Awake
            // runs during Instantiate for an active prefab.
            for (int i = 0; i < friendRankHUD.Length; i++)
            {
                Transform newPosT = friendPos[i];
                Transform currentFRHUDT = friendRankHUD[i].m_cachTransform;

                currentFRHUDT.localPosition = newPosT.localPosition;
            }
        }

        

        /// <summary>
        /// Replaces only the z of the local position and leaves x and y untouched.
        /// </summary>
        private void AssignZ(Transform t, int depth)
        {
            Vector3 localPosition = t.localPosition;
            localPosition.z = depth;
            t.localPosition = localPosition;
        }

        private void InitializeRankHUD(OnlineScoreObj currentScore, OnlineScoreObj oldScore, ReadOnlyCollection<OnlineScoreObj> scores,
                                        Transform parentT, Transform[] friendPos, PlayerNewRankHUD prefab, PlayerNewRankHUD playerNewRankHUD, UIRoot uiRoot, Camera cam,
                                        ref NewRankInfoHUD newRankInfoHUD, ref RankDropDownExplosionManager explosionManager)
        {
            int nextRankIndex, previousRankIndex, firstSurpassFriendRankIndex, lastSurpassFriendRankIndex;
            // For the fixed list this yields next 0, previous -1, first 2 and last 6.
            GetRankIndex(currentScore, oldScore, scores, out nextRankIndex, out previousRankIndex, out firstSurpassFriendRankIndex, out lastSurpassFriendRankIndex);


            // Counts how many list entries lie in the passed range, both ends included. Sample
            // data: 6 - 2 + 1 = 5. If first is -1 (the new score beats nobody), the count is 0.
            int surpassNumber = firstSurpassFriendRankIndex == -1 ? 0 : (lastSurpassFriendRankIndex - firstSurpassFriendRankIndex) + 1;
            newRankInfoHUD.Setting(currentScore, surpassNumber);
            // Integer division by the number of badges shown. With fewer passed friends than
            // _totalShowFriends this is 1, so each badge shows its own friend.
            int offsetIndexCount = surpassNumber / Mathf.Max(1, Mathf.Min(surpassNumber, _totalShowFriends));
            PlayerNewRankHUD[] friendsHUD = new PlayerNewRankHUD[Mathf.Min(surpassNumber, _totalShowFriends)];
            // One badge is made per passed friend, capped at _totalShowFriends, and friendPos
            // must have at least that many entries.
            for (int i = 0; i < friendsHUD.Length; i++)
            {
                int friendIndex;
                if (i == friendsHUD.Length - 1)
                {
                    // The last badge takes every remaining entry, up to lastSurpassFriendRankIndex
                    // inclusive, since the int Random.Range excludes its upper bound. Example: 12
                    // passed entries from index f give an offset of 12 / 5 = 2. Badges 0 to 3 draw
                    // from f..f+1, f+2..f+3, f+4..f+5 and f+6..f+7, and badge 4 draws from
                    // f+8..f+11.
                    friendIndex = Random.Range(firstSurpassFriendRankIndex + (i * offsetIndexCount), lastSurpassFriendRankIndex + 1);
                }
                else
                {
                    // Every other badge draws from its own band of offsetIndexCount entries, upper
                    // bound excluded. With an offset of 1 each band is a single index, so the
                    // fixed list yields indices 2, 3, 4, 5 and then 6.
                    friendIndex = Random.Range(firstSurpassFriendRankIndex + (i * offsetIndexCount), firstSurpassFriendRankIndex + ((i + 1) * offsetIndexCount));
                }
                friendsHUD[i] = CreateFriendNewRankHUD(prefab, parentT, scores[friendIndex]);
            }

            _playerRankHUD.m_profilePicture = currentScore.m_profilePicture;

            AssignRandomPosition(friendsHUD, friendPos);
            // The manager keeps these references and ignores any later Initialize call.
            explosionManager.Initialize(friendsHUD, playerNewRankHUD);
        }
    }
}
