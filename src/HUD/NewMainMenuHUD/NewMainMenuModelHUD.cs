/*
 * Controls the main-menu preview model. Start picks bike or humanoid from the scene message
 * "ModelCategory", or at random if none is set. Menu state changes then reposition, rescale, show
 * or hide the models and set each control's rotation area. The two checkboxes switch category and
 * raise me_onModelCategoryChanged. The gender toggle rewrites the humanoid entry in the
 * customization data, reapplies it to the live model, and saves it to the local profile.
 */
using System;
using UnityEngine;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.Scene;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.BikePlayer;

namespace Fenrivel.HUD.NewMainMenuHUD {
    public class NewMainMenuModelHUD : MonoBehaviour {
        [SerializeField]
        Transform[] _modelTransforms;

        [SerializeField]
        Transform _radioButtonTransform;

        [SerializeField]
        UIWidget _outfitWidget;

        [SerializeField]
        Transform _referenceTransform;

        [SerializeField]
        GameObject _bikeGO;

        [SerializeField]
        GameObject _humanGO;

        [SerializeField]
        ToggleButton _genderToggleButton;

        [SerializeField]
        PlayerTrickPreviewAnimation _trickPreviewAnimation;

        [SerializeField]
        private UICheckbox _bikeCheckBox;

        [SerializeField]
        private UICheckbox _humanCheckBox;

        [SerializeField]
        private NewMainMenuRightButtonsPanel _rightButtonPanel;

        [SerializeField]
        private NewMainMenuHUD _newMainMenuHUD;

        [SerializeField]
        Vector3 _modelNormalScale = new Vector3(0.8f, 0.8f, 0.8f);

        [SerializeField]
        Vector3 _modelBigScale = new Vector3(1.0f, 1.0f, 1.0f);

        [SerializeField]
        CustomizationControl[] _controls;

        [SerializeField]
        Rect _activeLeaderboardRotationArea;

        [SerializeField]
        Rect _activeOutfitterLeaderboardRotationArea;

        [SerializeField]
        CustomizeSerialization _customizeSerialization;

        /// <summary>
        /// Captured in Start and restored for every state except the outfit shop.
        /// </summary>
        Vector3 _modelLeaderboardPos;

        /// <summary>
        /// Raised only when a checkbox actually changes the category; subscribers are dropped in
        /// OnDestroy.
        /// </summary>
        public event Action<EModelCategory> me_onModelCategoryChanged;

        public EModelCategory m_modelCategory { get; private set; }
        /// <summary>
        /// Read from the live humanoid's customization on each access.
        /// </summary>
        public EModelGender m_currentModelGender {
            get {
                return _humanGO.GetComponent<CharacterCustomization>().m_currentGender;
            }
        }

        void Start () {
            m_modelCategory = EModelCategory.NONE;

            SceneManager sceneManager = ApplicationFactory.GetSceneManager();
            object oCategory = sceneManager.GetMessage("ModelCategory");
            // Range(0, 2) on ints returns 0 or 1, giving an even chance of bike or humanoid.
            if (oCategory != null && oCategory is EModelCategory) {
                m_modelCategory = (EModelCategory)((int)oCategory);
                _bikeCheckBox.isChecked = (m_modelCategory == EModelCategory.BIKE);
            } else {
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    m_modelCategory = EModelCategory.BIKE;
                } else {
                    m_modelCategory = EModelCategory.HUMANOID;
                }
            }

            if (m_modelCategory == EModelCategory.BIKE) {
                _bikeCheckBox.isChecked = true;
                _rightButtonPanel.SetButtonsForBike();
            } else {
                _humanCheckBox.isChecked = true;
                _rightButtonPanel.SetButtonsForHuman();
            }

            // Subscribed after the initial isChecked assignments, so those assignments do not
            // reach the handlers below.
            _bikeCheckBox.onStateChange += new UICheckbox.OnStateChange(OnBikeStateChange);
            _humanCheckBox.onStateChange += new UICheckbox.OnStateChange(OnHumanStateChange);
            // Must be captured before UpdateHUD, because OffsetModel overwrites this position in
            // the outfit shop.
            _modelLeaderboardPos = _referenceTransform.localPosition;

            _newMainMenuHUD.me_onNewMainMenuStateChange += new Action<ENewMainMenuState>(OnNewMainMenuStateChange);
            UpdateHUD(_newMainMenuHUD.m_state);

            // First choice means male.
            _genderToggleButton.Initlialize(m_currentModelGender == EModelGender.MALE);
            _genderToggleButton.me_onToggleChanged += OnGenderToggled;
        }

        /// <summary>
        /// Changes the serialized humanoid entry first, then the live model, then reloads the live
        /// model from that entry, and finally saves the whole dictionary under the profile's
        /// current character.
        /// </summary>
        private void OnGenderToggled(bool firstChoiceSelected) {
            CharacterCustomization humanGOCustomization = _humanGO.GetComponent<CharacterCustomization>();
            var modelDic = _customizeSerialization.GetModelCharacterSerializeInfo();
            CharacterSerializeInfo humanCharacter = modelDic[EModelCategory.HUMANOID] as CharacterSerializeInfo;
            CustomizeAssetCollection collection = ApplicationFactory.GetCustomizeAssetCollection();
            if (firstChoiceSelected) {
                humanCharacter.ChangeGender(EModelGender.MALE, collection);
                humanGOCustomization.ChangeGender(EModelGender.MALE);
            } else {
                humanCharacter.ChangeGender(EModelGender.FEMALE, collection);
                humanGOCustomization.ChangeGender(EModelGender.FEMALE);
            }
            humanGOCustomization.ReadCustomSerializeInfo(modelDic[EModelCategory.HUMANOID]);

            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _customizeSerialization.SaveCustomizeInfoToProfile(playerProfile.m_currentCharacter, modelDic, playerProfile);
        }

        void ScaleModel (EModelScale scale) {
            Vector3 scaleVector = _modelNormalScale;
            if (scale == EModelScale.BIG) {
                scaleVector = _modelBigScale;
            }

            for (int i = 0; i < _modelTransforms.Length; ++i) {
                _modelTransforms[i].localScale = scaleVector;
            }
        }

        /// <summary>
        /// In the outfit shop the model is centred between the outfit widget's right edge and the
        /// screen's right edge, measured from world x 0 as orthographicSize times aspect. With the
        /// widget edge at 0.4 and the boundary at 1.0, the target is 0.7. That point is converted
        /// into the parent's space, rounded to whole units, and y is fixed at 80.
        /// </summary>
        void OffsetModel (ENewMainMenuState mainMenuState) {
            if (mainMenuState == ENewMainMenuState.OUTFITSHOP) {
                // If there is some change in widget size, we need to recalculate the boundary.
                Bounds outfitBound = NGUIMath.CalculateAbsoluteWidgetBounds(_outfitWidget.transform);
                UICamera localCamera = UICamera.FindCameraForLayer(this.gameObject.layer);

                Vector3 worldSpaceScreenBoundary = new Vector3(
                    localCamera.cachedCamera.orthographicSize * localCamera.cachedCamera.aspect, 0, 0);

                float targetXPos = outfitBound.max.x + 0.5f * (worldSpaceScreenBoundary.x - outfitBound.max.x);
                Vector3 worldSpaceTargetPos = new Vector3(targetXPos, 0, 0);
                Vector3 localSpaceTargetPos = _referenceTransform.parent != null
                    ? _referenceTransform.parent.InverseTransformPoint(worldSpaceTargetPos)
                    : worldSpaceTargetPos;

                Vector3 referencePos = _referenceTransform.localPosition;
                referencePos.x = Mathf.Round(localSpaceTargetPos.x);
                referencePos.y = 80;
                _referenceTransform.localPosition = referencePos;

            } else {
                _referenceTransform.localPosition = _modelLeaderboardPos;
            }
        }

        /// <summary>
        /// Every control gets the same rectangle.
        /// </summary>
        void SetActiveRotationArea (Rect rect) {
            for (int i = 0; i < _controls.Length; ++i) {
                _controls[i].m_activeArea = rect;
            }
        }

        /// <summary>
        /// The upgrade and trick-shop states hide both models. TRICKSHOP_CHOOSE_DECK only turns the
        /// preview off and leaves the models as they were. Unlisted states get only the offset.
        /// </summary>
        void UpdateHUD (ENewMainMenuState state) {
            OffsetModel(state);

            if (state == ENewMainMenuState.LEADERBOARD) {
                _trickPreviewAnimation.EnablePreviewModel(false);
                UpdateModel();
                ScaleModel(EModelScale.NORMAL);
                SetActiveRotationArea(_activeLeaderboardRotationArea);
            } else if (state == ENewMainMenuState.OUTFITSHOP) {
                _trickPreviewAnimation.EnablePreviewModel(false);
                UpdateModel();
                ScaleModel(EModelScale.BIG);
                SetActiveRotationArea(_activeOutfitterLeaderboardRotationArea);
            } else if (state == ENewMainMenuState.UPGRADE) {
                _trickPreviewAnimation.EnablePreviewModel(false);
                _bikeGO.SetActive(false);
                _humanGO.SetActive(false);
            } else if (state == ENewMainMenuState.TRICKSHOP) {
                _trickPreviewAnimation.EnablePreviewModel(true);
                _bikeGO.SetActive(false);
                _humanGO.SetActive(false);
            } else if (state == ENewMainMenuState.TRICKSHOP_INVENTORY) {
                _humanGO.SetActive(false);
                _bikeGO.SetActive(false);
                _trickPreviewAnimation.EnablePreviewModel(true);
            } else if (state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK) {
                _trickPreviewAnimation.EnablePreviewModel(false);
            }
        }

        void OnNewMainMenuStateChange (ENewMainMenuState state) {
            UpdateHUD(state);
        }

        void OnDestroy () {
            _bikeCheckBox.onStateChange -= new UICheckbox.OnStateChange(OnBikeStateChange);
            _humanCheckBox.onStateChange -= new UICheckbox.OnStateChange(OnHumanStateChange);
            // Clears every subscriber of the category event.
            me_onModelCategoryChanged = null;
        }

        /// <summary>
        /// Ignores unchecking and re-selecting the current category, so the event fires only on a
        /// real change.
        /// </summary>
        void OnBikeStateChange (bool choose) {
            if (choose && m_modelCategory != EModelCategory.BIKE) {
                m_modelCategory = EModelCategory.BIKE;
                UpdateModel();
                _rightButtonPanel.SetButtonsForBike();

                if (me_onModelCategoryChanged != null) {
                    me_onModelCategoryChanged(EModelCategory.BIKE);
                }
            }
        }

        void OnHumanStateChange (bool choose) {
            if (choose && m_modelCategory != EModelCategory.HUMANOID) {
                m_modelCategory = EModelCategory.HUMANOID;
                UpdateModel();
                _rightButtonPanel.SetButtonsForHuman();

                if (me_onModelCategoryChanged != null) {
                    me_onModelCategoryChanged(EModelCategory.HUMANOID);
                }
            }
        }

        /// <summary>
        /// The gender toggle is visible only with the humanoid.
        /// </summary>
        void UpdateModel () {
            _humanGO.SetActive(m_modelCategory == EModelCategory.HUMANOID);
            _bikeGO.SetActive(m_modelCategory == EModelCategory.BIKE);
            _genderToggleButton.gameObject.SetActive(m_modelCategory == EModelCategory.HUMANOID);
        }
    }
}
