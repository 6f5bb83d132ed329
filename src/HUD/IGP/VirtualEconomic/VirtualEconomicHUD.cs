/*
 * Sets up the customization screen. Start gathers the economy manager, the local player profile
 * and the asset collection, then bundles them with the panels into one shared
 * CustomizationHUDData. It then initializes the parts in a fixed order. The model category comes
 * from a scene message stored under ModelCategory and defaults to HUMANOID. Save, reset, exit and
 * random buttons all act on the shared data. Save and reset ask for confirmation, and so does an
 * exit that would lose unsaved changes. Every way out stores the current category for the main
 * menu before loading it.
 */
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Customization;
using Fenrivel.GameLocalization;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class VirtualEconomicHUD : EventMonoBehavior
    {
        [SerializeField]
        private PopupManager _popupManager;

        [SerializeField]
        private ColorPanel _colorPanel;

        [SerializeField]
        private ModelPanel _modelPanel;

        [SerializeField]
        private OutfitPanel _outfitPanel;

        [SerializeField]
        private CustomizeSerialization _customizeSerialization;

        [SerializeField]
        private ButtonCallBack _saveCallback;

        [SerializeField]
        private ButtonCallBack _resetCallback;

        [SerializeField]
        private ButtonCallBack _exitCallback;

        [SerializeField]
        private ButtonCallBack _randomCallback;

        /// <summary>
        /// Shared state for every panel and handler. It is created in Start, so the click handlers
        /// rely on Start having run.
        /// </summary>
        private CustomizationHUDData _customizationHUDData;

        // Use this for initialization
        void Start()
        {
            VirtualEconomicManager virtualEconomicManager = ApplicationFactory.GetVirtualEconomicManager();

            PlayerProfile localPlayerProfile = ApplicationFactory.GetLocalPlayerProfile();

            CustomizeAssetCollection customizeAssetCollection = ApplicationFactory.GetCustomizeAssetCollection();

            _customizationHUDData = new CustomizationHUDData(virtualEconomicManager, localPlayerProfile, 
                customizeAssetCollection, _customizeSerialization, _modelPanel, 
                _colorPanel, _outfitPanel);

            // HUMANOID is used when GetMessage returns null. A non-null message must be an
            // EModelCategory, or the unboxing cast throws.
            EModelCategory modelCategory = EModelCategory.HUMANOID;
            Scene.SceneManager sceneManager = ApplicationFactory.GetSceneManager();
            object message = sceneManager.GetMessage("ModelCategory");
            if (message != null)
            {
                modelCategory = (EModelCategory)message;
            }

            // Order: the model panel with the category first, then the shared data's Initialize,
            // then popups, then the outfit and colour panels. The last two receive the data only
            // after it has been initialized.
            _modelPanel.Initialize(_customizationHUDData, localPlayerProfile, 
                _customizeSerialization, customizeAssetCollection, modelCategory);

            _customizationHUDData.Initialize();

            _popupManager.Initialize();

            _outfitPanel.Initialize(_customizationHUDData, virtualEconomicManager);
            _colorPanel.Initialize(_customizationHUDData, virtualEconomicManager);

            // Handlers are added with +=, so running Start more than once on this object would
            // make each click fire twice.
            _saveCallback.m_OnClick += SaveClick;
            _resetCallback.m_OnClick += ResetClick;
            _exitCallback.m_OnClick += ExitClick;
            _randomCallback.m_OnClick += RandomCustomization;
        }

        void SaveClick()
        {
            // Saving goes through a confirmation popup, and SaveConfirm runs only if the player
            // accepts.
            SimpleCustomizeConfirmPopup confirmPopup = _popupManager.ShowPopup(typeof(SimpleCustomizeConfirmPopup)) as SimpleCustomizeConfirmPopup;
            confirmPopup.Set(SaveConfirm, GameLocalizationManager.GetTranslateText("Save"), GameLocalizationManager.GetTranslateText("CustomizeSaveAsk"), string.Empty);
        }

        void SaveConfirm()
        {
            _customizationHUDData.SaveCurrentCustomization();
        }

        /// <summary>
        /// The save choice of the exit warning: the save finishes before the scene is left.
        /// </summary>
        void SaveConfirmAndExit()
        {
            _customizationHUDData.SaveCurrentCustomization();
            Exit();
        }

        void Update()
        {
            // Escape closes the newest popup first. With no popup open, it acts like the exit
            // button, including the unsaved-change warning.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_popupManager.IsShowAnyPopup())
                {
                    _popupManager.HideLastPopup();
                }
                else
                {
                    ExitClick();
                }
            }
        }

        void Exit()
        {
            // Writes the current category under ModelCategory before loading, so the main menu
            // gets the category this screen ends on.
            Factory.ApplicationFactory.GetSceneManager().StoreMessage("ModelCategory", Scene.SceneCollection.NewMainMenuScene, _customizationHUDData.m_currentModelCategory);
            Application.LoadLevel(Scene.SceneCollection.NewMainMenuScene);
        }

        void ExitClick()
        {
            // In the warning, Save maps to SaveConfirmAndExit and Ignore maps to Exit, which drops
            // unsaved changes.
            if (_customizationHUDData.m_IsThereUnsavedChange)
            {
                AdvanceCustomizeConfirmPopup confirmPopup = _popupManager.ShowPopup(typeof(AdvanceCustomizeConfirmPopup)) as AdvanceCustomizeConfirmPopup;
                confirmPopup.Set(SaveConfirmAndExit, Exit, GameLocalizationManager.GetTranslateText("Save"), GameLocalizationManager.GetTranslateText("Ignore"), GameLocalizationManager.GetTranslateText("CustomizeWarning"), string.Empty);
            }
            else
            {
                Exit();
            }
        }

        void ResetClick()
        {
            // Reset also asks for confirmation first, and ResetConfirm does the actual work.
            SimpleCustomizeConfirmPopup confirmPopup = _popupManager.ShowPopup(typeof(SimpleCustomizeConfirmPopup)) as SimpleCustomizeConfirmPopup;
            confirmPopup.Set(ResetConfirm, GameLocalizationManager.GetTranslateText("Reset"), GameLocalizationManager.GetTranslateText("CustomizeResetAsk"), string.Empty);
        }

        void ResetConfirm()
        {
            _customizationHUDData.Reset();
        }

        void RandomCustomization()
        {
            // Runs straight away, with no confirmation popup.
            _customizationHUDData.RandomCustomization();
        }
    }
}
