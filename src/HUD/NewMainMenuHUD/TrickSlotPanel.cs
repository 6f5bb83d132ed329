/*
 * Shows the local player's two equipped trick slots as cards. One slot is highlighted, and a
 * preview animation plays its trick. Start hooks up the buttons, builds one card under each slot
 * parent, clears both highlights and runs OnEnable. OnEnable reloads both cards from the profile
 * and reselects a slot: the second if its checkbox is checked, else the first. Other buttons hand
 * the menu over to the inventory or the lesson chooser through _newMainMenu, which SetINewMainMenu
 * also passes to those two panels.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class TrickSlotPanel : MonoBehaviour
    {

        [SerializeField]
        private ButtonCallBack _slot1ButtonCallback;
        [SerializeField]
        private ButtonCallBack _slot2ButtonCallback;

        [SerializeField]
        private ButtonCallBack _learnNewTrickButtonCallback;

        [SerializeField]
        private UICheckbox _slot1NameLightCheckBox;
        [SerializeField]
        private UISprite _slot1LightBG;

        [SerializeField]
        private UICheckbox _slot2NameLightCheckBox;
        [SerializeField]
        private UISprite _slot2LightBG;

        [SerializeField]
        private ButtonCallBack _firstTrickSlotButtonCallback;
        [SerializeField]
        private ButtonCallBack _secondTrickSlotButtonCallback;

        [SerializeField]
        private PlayerTrickPreviewAnimation _trickPreviewAnimation;

        [SerializeField]
        private TrickCard _trickCardPrefab;
        [SerializeField]
        private GameObject _firstSlotParent;
        [SerializeField]
        private GameObject _secondSlotParent;
        /// <summary>
        /// Runtime instances of _trickCardPrefab, one under each slot parent. They are created once
        /// in Start and reused on every enable.
        /// </summary>
        private TrickCard _firstSlotCard;
        private TrickCard _secondSlotCard;


        [SerializeField]
        private TrickInventoryPanel _trickInventoryPanel;

        [SerializeField]
        private TrickLessonChooserPanel _trickLessonChooserPanel;

        /// <summary>
        /// OnEnable runs before Start on the first activation, when the slot cards do not exist
        /// yet. This flag skips that pass, and Start calls OnEnable itself.
        /// </summary>
        private bool _startCalled;


        private INewMainMenu _newMainMenu;

        #region UnityMonobehaviour
        private void Start()
        {
            _slot1ButtonCallback.m_OnClick += OnSlot1Click;
            _slot2ButtonCallback.m_OnClick += OnSlot2Click;
            _learnNewTrickButtonCallback.m_OnClick += OnLearnNewTrickClick;

            _firstTrickSlotButtonCallback.m_OnClick += OnFirstTrickSlotClick;
            _secondTrickSlotButtonCallback.m_OnClick += OnSecondTrickSlotClick;

            {
                // Unlike the lesson cards, these keep full scale.
                GameObject go = (GameObject)Instantiate(_trickCardPrefab.gameObject);
                go.transform.parent = _firstSlotParent.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                _firstSlotCard = go.GetComponent(typeof(TrickCard)) as TrickCard;
            }

            {
                GameObject go = (GameObject)Instantiate(_trickCardPrefab.gameObject);
                go.transform.parent = _secondSlotParent.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                _secondSlotCard = go.GetComponent(typeof(TrickCard)) as TrickCard;

            }

            _startCalled = true;

            // Both highlights start off, so the first OnEnable selects slot 1.
            _slot1NameLightCheckBox.isChecked = false;
            _slot2NameLightCheckBox.isChecked = false;

            OnEnable();
        }
        public void SetINewMainMenu(INewMainMenu newMainMenu)
        {
            _newMainMenu = newMainMenu;
            // The same menu reference goes to both child panels, so their state changes reach the
            // same menu.
            _trickLessonChooserPanel.SetINewMainMenu(newMainMenu);
            _trickInventoryPanel.SetNewMainMenu(newMainMenu);
        }
        private void OnDisable()
        {

        }
        private void OnEnable()
        {
            if (_startCalled)
            {
                TrickDataManager trickDataManager = ApplicationFactory.GetTrickDataManager();
                PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();

                // Card contents are refreshed only when both the data manager and the profile
                // exist. The slot reselection below still runs either way.
                if (trickDataManager != null && playerProfile != null)
                {
                    GesturePattern firstSlotGesturePattern = trickDataManager.GetGesturePattern(playerProfile.GetTrickAtSlot(0));
                    _firstSlotCard.SetGesturePattern(firstSlotGesturePattern);

                    GesturePattern secondSlotGesturePattern = trickDataManager.GetGesturePattern(playerProfile.GetTrickAtSlot(1));
                    _secondSlotCard.SetGesturePattern(secondSlotGesturePattern);
                }

                // The checked box marks the last highlighted slot, so re-enabling keeps the
                // player's slot selection.
                if (_slot2NameLightCheckBox.isChecked)
                {
                    OnSecondTrickSlotClick();
                }
                else
                {
                    OnFirstTrickSlotClick();
                }
            }
        }
        #endregion

        /// <summary>
        /// Plays the slot 0 trick in the preview. It also swaps the light background and checkbox
        /// so only slot 1 looks selected.
        /// </summary>
        private void OnFirstTrickSlotClick()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _trickPreviewAnimation.SetPreviewTrick(playerProfile.GetTrickAtSlot(0));
            _slot1LightBG.gameObject.SetActive(true);
            _slot1NameLightCheckBox.isChecked = true;
            _slot2LightBG.gameObject.SetActive(false);
            _slot2NameLightCheckBox.isChecked = false;
        }
        private void OnSecondTrickSlotClick()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _trickPreviewAnimation.SetPreviewTrick(playerProfile.GetTrickAtSlot(1));
            _slot2LightBG.gameObject.SetActive(true);
            _slot2NameLightCheckBox.isChecked = true;
            _slot1LightBG.gameObject.SetActive(false);
            _slot1NameLightCheckBox.isChecked = false;
        }

        private void OnLearnNewTrickClick()
        {
            _trickLessonChooserPanel.SetVisible(true, gameObject);
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
        }

        /// <summary>
        /// Passes slot index 0 together with the trick now in slot 1, the other slot, to the
        /// inventory before switching to it.
        /// </summary>
        private void OnSlot1Click()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _trickInventoryPanel.SetSelectedTrick(0, playerProfile.GetTrickAtSlot(1));
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
        }

        /// <summary>
        /// Mirror of OnSlot1Click: index 1 with the trick now in slot 0.
        /// </summary>
        private void OnSlot2Click()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _trickInventoryPanel.SetSelectedTrick(1, playerProfile.GetTrickAtSlot(0));
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
        }
    }

}
