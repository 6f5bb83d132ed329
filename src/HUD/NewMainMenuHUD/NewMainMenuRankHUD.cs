/*
 * Drives one row of a rank list, showing rank, name, score, level, background sprites and profile
 * picture for a score entry and its player profile. Setting fills the row and resets the picture
 * to the default texture captured in Awake. ShowFBPicture then takes a cached picture from the
 * shared picture collection or starts one request for it. The success handler is added only while
 * a request is pending and removes itself once the picture for the current player arrives. The two
 * row buttons forward the stored score object to callbacks supplied by the caller, but only when
 * the row was set up as logged in.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using Online = Fenrivel.Online;
    public class NewMainMenuRankHUD : MonoBehaviour
    {
        [SerializeField]
        private UITexture _profilePicture;
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _scoreLabel;
        [SerializeField]
        private UILabel _rankLabel;
        [SerializeField]
        private UISprite _backgroundSprite;
        [SerializeField]
        private UISprite _frontSprite;
        [SerializeField]
        private UILabel _levelLabel;
        /// <summary>
        /// Sprite names for the background variants, picked by SetBackground from the
        /// ENewMainMenuRankBackground value.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private string _friendBackground1;
        [HideInInspector]
        [SerializeField]
        private string _friendBackground2;
        [SerializeField]
        [HideInInspector]
        private string _friendFrontBackground;
        [SerializeField]
        [HideInInspector]
        private string _meFrontBackground;
        [SerializeField]
        [HideInInspector]
        private string _meBackground;
        [SerializeField]
        private ButtonCallBack _buttonShowProfile;
        [SerializeField]
        private ButtonCallBack _buttonAddingHeart;

        private int _rankNumber;
        private string _userName;

        private Online.OnlineScoreObj _fbScore;
        private BikePlayer.Profile.PlayerProfile _playerProfile;

        /// <summary>
        /// Callbacks that receive this row's score object when its buttons are clicked; Setting and
        /// SetButtonCallback both overwrite them.
        /// </summary>
        private Action<Online.OnlineScoreObj> _onPressShowProfile;
        private Action<Online.OnlineScoreObj> _onPressAddingHeart;

        private Online.OnlineProfilePictureCollection _onlinePictureCollection;

        [SerializeField]
        private int _nameMaxLength = 10;
        /// <summary>
        /// Gate for both button callbacks; Setting overloads without an isLogin argument pass true.
        /// </summary>
        private bool _isLogin;
        /// <summary>
        /// True while a picture request is outstanding, so ShowFBPicture does not issue or
        /// subscribe twice for the same row.
        /// </summary>
        private bool _isRequesting;

        private Texture _defaultProfileTexture;

        /// <summary>
        /// The getter reads the player profile while the setter only writes the label, so the two
        /// can disagree until Setting assigns both.
        /// </summary>
        public int m_level
        {
            get { return _playerProfile.m_currentLevel; }
            private set { _levelLabel.text = value.ToString(); }
        }

        public int m_rank
        {
            get { return _rankNumber; }
            private set 
            {
                _rankNumber = value;
                _rankLabel.text = value.ToString();
            }
        }

        /// <summary>
        /// Keeps the full name and shows at most _nameMaxLength characters plus "..."; with 10,
        /// "ABCDEFGHIJKL" shows as "ABCDEFGHIJ...".
        /// </summary>
        public string m_userName
        {
            get { return _userName; }
            private set
            {
                _userName = value;
                string ret = _userName;

                if (ret.Length > _nameMaxLength)
                {
                    ret = ret.Substring(0, _nameMaxLength) + "...";
                }

                _nameLabel.text = ret;
            }
        }

        /// <summary>
        /// Getter comes from the stored score object; the setter only formats the label with group
        /// separators and no decimals.
        /// </summary>
        public int m_score
        {
            get { return _fbScore.m_score; }
            private set { _scoreLabel.text = value.ToString("#,0"); }
        }

        public Texture2D m_profilePicture
        {
            get { return _profilePicture.mainTexture as Texture2D; }
            private set { _profilePicture.mainTexture = value; }
        }

        /// <summary>
        /// Puts the labels into an empty state and hooks the buttons, which are optional. It also
        /// captures the texture set in the editor as the fallback picture.
        /// </summary>
        void Awake()
        {
            _isRequesting = false;

            _userName = string.Empty;
            _nameLabel.text = string.Empty;
            _scoreLabel.text = "0";
            _rankLabel.text = string.Empty;

            _rankNumber = 0;

            if(_buttonShowProfile != null)
            {
                _buttonShowProfile.m_OnClick += OnClickShowProfile;
            }

            if(_buttonAddingHeart != null)
            {
                _buttonAddingHeart.m_OnClick += OnClickAddingHeart;
            }

            _onlinePictureCollection = Factory.ApplicationFactory.GetOnlineLeaderboardManager().m_profilePictureCollection;

            _defaultProfileTexture = _profilePicture.mainTexture;

        }

        /// <summary>
        /// Replies for other users are ignored because the collection raises this for every
        /// finished request; the handler unsubscribes only on a match.
        /// </summary>
        void OnResquestProfilePictureSuccess(Online.OnlineProfilePictureCollection profilePictureCollection, string fbID, Texture2D profilePicture)
        {
            if(_playerProfile.m_userID == fbID)
            {
                _isRequesting = false;
                _profilePicture.mainTexture = profilePicture;
                _onlinePictureCollection.me_onResquestProfilePictureSuccess -= OnResquestProfilePictureSuccess;
            }
        }

        void OnClickShowProfile()
        {
            if (_onPressShowProfile != null && _isLogin)
                _onPressShowProfile(_fbScore);
        }

        void OnClickAddingHeart()
        {
            if (_onPressAddingHeart != null && _isLogin)
                _onPressAddingHeart(_fbScore);
        }

        public void SetButtonCallback(Action<Online.OnlineScoreObj> onPressShowProfile, Action<Online.OnlineScoreObj> onPressAddingHeart)
        {
            _onPressShowProfile = onPressShowProfile;
            _onPressAddingHeart = onPressAddingHeart;
        }

        public void Setting(Online.OnlineScoreObj scoreObj, BikePlayer.Profile.PlayerProfile playerProfile, int backgroundIndex, Action<Online.OnlineScoreObj> onPressShowProfile, Action<Online.OnlineScoreObj> onPressAddingHeart)
        {
            Setting(scoreObj, playerProfile, (ENewMainMenuRankBackground)backgroundIndex, onPressShowProfile, onPressAddingHeart, true);
        }

        /// <summary>
        /// Integer overloads cast the index straight to ENewMainMenuRankBackground; a value outside
        /// its members leaves the sprites unchanged.
        /// </summary>
        public void Setting(Online.OnlineScoreObj scoreObj, BikePlayer.Profile.PlayerProfile playerProfile, int backgroundIndex, Action<Online.OnlineScoreObj> onPressShowProfile, Action<Online.OnlineScoreObj> onPressAddingHeart, bool isLogin)
        {
            Setting(scoreObj, playerProfile, (ENewMainMenuRankBackground)backgroundIndex, onPressShowProfile, onPressAddingHeart, isLogin);
        }

        public void Setting(Online.OnlineScoreObj scoreObj, BikePlayer.Profile.PlayerProfile playerProfile, ENewMainMenuRankBackground background, Action<Online.OnlineScoreObj> onPressShowProfile, Action<Online.OnlineScoreObj> onPressAddingHeart)
        {
            Setting(scoreObj, playerProfile, background, onPressShowProfile, onPressAddingHeart, true);
        }

        public void Setting(Online.OnlineScoreObj scoreObj, BikePlayer.Profile.PlayerProfile playerProfile, ENewMainMenuRankBackground background, Action<Online.OnlineScoreObj> onPressShowProfile, Action<Online.OnlineScoreObj> onPressAddingHeart, bool isLogin)
        {
            SetBackground(background);

            // A request still pending for another user is dropped, so the new user's picture is requested.
            if (_isRequesting && _playerProfile.m_userID != playerProfile.m_userID)
            {
                _isRequesting = false;
                _onlinePictureCollection.me_onResquestProfilePictureSuccess -= OnResquestProfilePictureSuccess;
            }

            _fbScore = scoreObj;
            _playerProfile = playerProfile;
            // Resets to the fallback first, so a reused row does not keep the previous user's
            // picture when the new entry has none.
            _profilePicture.mainTexture = _defaultProfileTexture;
            m_level = _playerProfile.m_currentLevel;
            m_score = _fbScore.m_score;
            m_rank = _fbScore.m_rank;
            m_userName = _fbScore.m_userName;

            // A picture already on the score object replaces the fallback; otherwise ShowFBPicture
            // can fetch one later.
            if (_fbScore.m_profilePicture != null)
            {
                m_profilePicture = _fbScore.m_profilePicture;
            }

            _isLogin = isLogin;
            _onPressShowProfile = onPressShowProfile;
            _onPressAddingHeart = onPressAddingHeart;
        }

        /// <summary>
        /// Must run after Setting, since it reads _playerProfile; a cache hit is applied
        /// immediately, otherwise one request is made and the reply arrives through
        /// OnResquestProfilePictureSuccess.
        /// </summary>
        public void ShowFBPicture()
        {
            Texture2D nPicture = null;
            if(_onlinePictureCollection.TryGetProfilePicture(_playerProfile.m_userID, out nPicture))
            {
                _profilePicture.mainTexture = nPicture;
            }
            else if(!_isRequesting)
            {
                _isRequesting = true;
                _onlinePictureCollection.me_onResquestProfilePictureSuccess += OnResquestProfilePictureSuccess;
                _onlinePictureCollection.RequestProfilePicture(_playerProfile.m_userID);
            }
        }

        /// <summary>
        /// Friend backgrounds share one front sprite, while Me has its own pair; any other value
        /// changes nothing.
        /// </summary>
        private void SetBackground(ENewMainMenuRankBackground background)
        {
            if (background == ENewMainMenuRankBackground.FriendBackground1)
            {
                _backgroundSprite.spriteName = _friendBackground1;
                _frontSprite.spriteName = _friendFrontBackground;
            }
            else if (background == ENewMainMenuRankBackground.FriendBackground2)
            {
                _backgroundSprite.spriteName = _friendBackground2;
                _frontSprite.spriteName = _friendFrontBackground;
            }
            else if (background == ENewMainMenuRankBackground.Me)
            {
                _backgroundSprite.spriteName = _meBackground;
                _frontSprite.spriteName = _meFrontBackground;
            }
        }
    }
}
