/*
 * Shows one leaderboard entry's profile: picture, shortened name, score, and a caption naming the
 * shown bike or character. SetProfileUsingScore fills the labels and decides whose skin goes on
 * the shared CustomizeSerialization model. The local player's skin is shown at once. For anyone
 * else, the entry's profile is fetched through the profile manager, and the skin is applied either
 * right away or when OnProfileFinishLoading reports the character data. Releasing the back button
 * puts the owner's skin back, and category changes from the model HUD rewrite the caption.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using Online = Fenrivel.Online;
    public class NewMainMenuProfile : MonoBehaviour
    {

        [SerializeField]
        private UITexture _profileUITexture;
        [SerializeField]
        private UILabel _nameUILabel;
        [SerializeField]
        private UILabel _scoreLabel;
        [SerializeField]
        private UILabel _charNameUILabel;

        [SerializeField]
        private Customization.CustomizeSerialization _customizeSerialization;

        [SerializeField]
        private ButtonCallBack _backButtonCallBack;
        [SerializeField]
        private UILabel _loadingLabel;

        [SerializeField]
        private NewMainMenuModelHUD _newMainMenuModelHUD;

        [SerializeField]
        private int _nameMaxLength = 10;
        [SerializeField]
        private int _charNameMaxLength = 5;

        /// <summary>
        /// Profile whose skin is awaited; OnProfileFinishLoading compares by reference against
        /// this, so replies for any earlier entry are ignored.
        /// </summary>
        private BikePlayer.Profile.PlayerProfile _friendProfile;
        private BikePlayer.Profile.ProfileManager _profileManager;
        private BikePlayer.Profile.PlayerProfile _ownerProfile;
        private bool _isInitialize = false;
        private string _modelName;
        // Use this for initialization
        void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Guarded by _isInitialize so the subscriptions are added once, whether Start or
        /// SetProfileUsingScore runs first.
        /// </summary>
        private void Initialize()
        {
            if (!_isInitialize)
            {
                _profileManager = Factory.ApplicationFactory.GetProfileManager();
                _profileManager.me_onFinishLoadingEachProfile += OnProfileFinishLoading;
                _ownerProfile = Factory.ApplicationFactory.GetLocalPlayerProfile();
      
                _backButtonCallBack.m_OnPress += OnBackButtonPress;

                _newMainMenuModelHUD.me_onModelCategoryChanged += OnModelCategoryChange;

                _isInitialize = true;
            }
        }

        void OnDestroy()
        {
            if(_profileManager != null)
            {
                _profileManager.me_onFinishLoadingEachProfile -= OnProfileFinishLoading;
            }
        }

        private void OnModelCategoryChange(Customization.EModelCategory modelCategory)
        {
            UpdateCharName(modelCategory);
        }

        /// <summary>
        /// Only reacts while active and for the friend currently shown, and only once the
        /// LOADING_CHARACTER loading flag has cleared.
        /// </summary>
        private void OnProfileFinishLoading(string err, BikePlayer.Profile.EProfileAWSDataFlag dataStatus, BikePlayer.Profile.EProfileLoadingFlag loadingStatus, BikePlayer.Profile.PlayerProfile profile)
        {
            if (!gameObject.activeSelf || _friendProfile != profile || (loadingStatus & BikePlayer.Profile.EProfileLoadingFlag.LOADING_CHARACTER) > 0)
                return;
        
            ShowModel(profile);
        }

        /// <summary>
        /// Hides the loading label and applies the profile's character skin when its CHARACTER_INFO
        /// data bit is set, else the default skin.
        /// </summary>
        private void ShowModel(BikePlayer.Profile.PlayerProfile profile)
        {
            _loadingLabel.enabled = false;

            if ((profile.m_awsDataStatus & BikePlayer.Profile.EProfileAWSDataFlag.CHARACTER_INFO) > 0)
                _customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(profile);
            else
                _customizeSerialization.SetToDefaultSkin();
        }

        /// <summary>
        /// Acts on release only (isPress false), putting the shared model back to the local
        /// player's own skin.
        /// </summary>
        private void OnBackButtonPress(bool isPress)
        {
            if (!isPress)
            {
                _customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(_ownerProfile);
            }
        }

        /// <summary>
        /// Categories other than BIKE and HUMANOID leave the caption as it was.
        /// </summary>
        private void UpdateCharName(Customization.EModelCategory modelCategory)
        {
            if(modelCategory == Customization.EModelCategory.BIKE)
            {
                _charNameUILabel.text = _modelName + "'s Bike";
            }
            else if(modelCategory == Customization.EModelCategory.HUMANOID)
            {
                _charNameUILabel.text = _modelName + "'s\nCharacter";
            }
        }

        public void SetProfileUsingScore(Online.OnlineScoreObj scoreObj)
        {
            // Ensures the profile manager, owner profile and subscriptions exist even if this runs
            // before Start.
            Initialize();

            _profileUITexture.mainTexture = scoreObj.m_profilePicture;
            string nameStr = scoreObj.m_userName;
            // Names longer than _nameMaxLength are cut and get "..." appended; with the default
            // 10, "Alexander" (9) stays whole.
            if(nameStr.Length > _nameMaxLength)
            {
                _nameUILabel.text = nameStr.Substring(0, _nameMaxLength) + "...";
            }
            else
            {
                _nameUILabel.text = nameStr;
            }

            // The caption uses the shorter _charNameMaxLength; with the default 5, "Alexander"
            // becomes "Alexa..." and the bike caption reads "Alexa...'s Bike".
            if (nameStr.Length > _charNameMaxLength)
            {
                _modelName = nameStr.Substring(0, _charNameMaxLength) + "...";
            }
            else
            {
                _modelName = nameStr;
            }

            UpdateCharName(_newMainMenuModelHUD.m_modelCategory);

            // Format "#,0" adds group separators and no decimals, e.g. 1234567 shows as 1,234,567
            // under an English culture.
            _scoreLabel.text = scoreObj.m_score.ToString("#,0");

            // The local player's own entry needs no load, so its skin is applied directly from the
            // owner profile.
            if(scoreObj.m_userID == _ownerProfile.m_userID)
            {
                _loadingLabel.enabled = false;
                _customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(_ownerProfile);
            }
            else
            {
                _loadingLabel.enabled = true;
                // The loading label stays visible until character data is present; if it is not
                // yet loaded, ShowModel runs later from OnProfileFinishLoading.
                _friendProfile = _profileManager.GetOrLoadProfile(scoreObj.m_userID, BikePlayer.Profile.EProfileAWSDataFlag.CHARACTER_INFO, 600);
                if((_friendProfile.m_awsDataStatus & BikePlayer.Profile.EProfileAWSDataFlag.CHARACTER_INFO) > 0)
                {
                    ShowModel(_friendProfile);
                }
            }
        }
    }
}
