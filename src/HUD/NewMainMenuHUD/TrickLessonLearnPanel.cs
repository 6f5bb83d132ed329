/*
 * Lists the tricks of one rank that the local player does not yet own as shuffled cards in a
 * scrolling grid, and sells the one the player picks. SetVisible stores the rank and prices and
 * activates the object. OnEnable then rebuilds the cards, and OnDisable destroys them again.
 * Picking a card calls OnSelectTrickCard, which moves that card to the centre. When its tween
 * ends, CardFinishedTween opens the confirm popup. The popup's answer reaches OnConfirmBuyTrick,
 * which charges the profile, grants and saves the trick, and hides the bought card. Otherwise it
 * sends the picked card back to its place.
 */
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Brooster;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.GameService;
using Fenrivel.Trick;
using System.Collections.Generic;
using UnityEngine;
namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class TrickLessonLearnPanel : MonoBehaviour
    {
        [SerializeField]
        private ButtonCallBack _backButtonCallback;

        [SerializeField]
        private GameObject _trickCardPrefab;
        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        private UIDraggablePanel _dragablePanel;

        [SerializeField]
        private TrickLearnConfirmPopup _confirmaionPopup;
        [SerializeField]
        private TrickGetPopUp _getTrickPopUp;

        /// <summary>
        /// Card instances made from _trickCardPrefab and parented under the grid. OnDisable
        /// destroys and clears them all, so each enable builds fresh instances.
        /// </summary>
        private List<GameObject> _trickCardButtonPool;

        /// <summary>
        /// Unity runs OnEnable before Start, when the pool and button callbacks are not ready yet.
        /// This flag makes that first pass do nothing, and Start then calls OnEnable itself.
        /// </summary>
        private bool _startCalled;

        private TrickDataManager _trickDataManager;
        /// <summary>
        /// Set only through SetVisible, so SetVisible must run before the panel is enabled for the
        /// right cards to be listed.
        /// </summary>
        private ETrickRank _trickRank;
        /// <summary>
        /// The trick of the last picked card. It is reset to NONE on every enable and read when the
        /// purchase is confirmed.
        /// </summary>
        private ETrick _selectedTrick;

        private INewMainMenu _newMainMenu;

        /// <summary>
        /// Prices handed in by SetVisible. _coinPrice is charged for BASIC tricks and _diamondPrice
        /// for ADVANCE tricks.
        /// </summary>
        private uint _coinPrice;
        private uint _diamondPrice;
        #region UnityMonobehaviour
        private void Awake()
        {
            _selectedTrick = ETrick.NONE;
            _trickDataManager = ApplicationFactory.GetTrickDataManager();
        }
        private void Start()
        {
            _trickCardButtonPool = new List<GameObject>();
            _backButtonCallback.m_OnClick += OnBackButtonClick;

            // The confirm popup reports the player's answer through this callback, and it drives
            // the whole purchase.
            _confirmaionPopup.m_confirmCallback += OnConfirmBuyTrick;
            _startCalled = true;
            OnEnable();
        }
        private void OnDisable()
        {
            for (int i = 0; i < _trickCardButtonPool.Count; ++i)
            {
                Destroy(_trickCardButtonPool[i].gameObject);
            }
            _trickCardButtonPool.Clear();
        }
        private void OnEnable()
        {
            _selectedTrick = ETrick.NONE;
            // Skips the automatic pre-Start call; see _startCalled.
            if (_startCalled)
            {
                PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
                Transform gridParent = _grid.transform;

                List<GesturePattern> availableTrickList = new List<GesturePattern>();
                var patternEumerator = _trickDataManager.GesturePatternEumerator();
                while (patternEumerator.MoveNext())
                {
                    GesturePattern pattern = patternEumerator.Current.Value;
                    // Keeps only patterns of the current rank that the profile does not already
                    // own. With no matches, the list stays empty and every pooled card is hidden
                    // below.
                    if (pattern.m_trickRank == _trickRank && !playerProfile.OwnThisTrick(pattern.m_trick))
                    {
                        availableTrickList.Add(pattern);
                    }
                }

                // Swaps two random positions once per entry. Random.Range with int bounds excludes
                // the upper bound, so both indices stay in [0, Count). For example, 4 tricks get 4
                // random swaps.
                for (int i = 0; i < availableTrickList.Count; ++i)
                {
                    int randomIndex = Random.Range(0, availableTrickList.Count);
                    int swapIndex = Random.Range(0, availableTrickList.Count);

                    GesturePattern item = availableTrickList[randomIndex];
                    availableTrickList[randomIndex] = availableTrickList[swapIndex];
                    availableTrickList[swapIndex] = item;

                }

                int counter = 0;
                // counter survives this loop. Afterwards it equals the number of shown tricks, so
                // the next loop hides only the surplus pooled cards.
                for (counter = 0; counter < availableTrickList.Count; ++counter)
                {
                    // Grows the pool only when there are more tricks than cards. The select
                    // callback is attached once, when the card is created.
                    if (counter >= _trickCardButtonPool.Count)
                    {
                        GameObject newCard = Instantiate<GameObject>(_trickCardPrefab);
                        _trickCardButtonPool.Add(newCard);
                        Transform newCardTransform = newCard.transform;
                        newCardTransform.parent = gridParent;
                        newCardTransform.localPosition = Vector3.zero;
                        newCardTransform.localRotation = Quaternion.identity;
                        // New cards are placed at the grid origin at 80% scale. _grid.Reposition
                        // then lays them out.
                        newCardTransform.localScale = Vector3.one * 0.8f;

                        TrickCard newTrickCard = newCard.GetComponent(typeof(TrickCard)) as TrickCard;
                        newTrickCard.m_onSelectCardCallback += OnSelectTrickCard;
                    }

                    GameObject gameobject = _trickCardButtonPool[counter];
                    gameobject.SetActive(true);
                    TrickCard trickCard = gameobject.GetComponent(typeof(TrickCard)) as TrickCard;
                    // Each shown card starts face down before it gets its pattern.
                    trickCard.ShowBack();
                    trickCard.SetGesturePattern(availableTrickList[counter]);
                }

                for (; counter < _trickCardButtonPool.Count; ++counter)
                {
                    _trickCardButtonPool[counter].gameObject.SetActive(false);
                }

                // Relayout and scroll reset run after all cards are activated or hidden, so hidden
                // cards take no grid space.
                _grid.Reposition();
                _dragablePanel.ResetPosition();
            }
        }

        #endregion

        /// <summary>
        /// The checks run in priority order. An open confirm popup is answered "no", so the picked
        /// card returns. Any other popup is closed. Only with no popup open does it leave the
        /// panel.
        /// </summary>
        public void OnEscapePressed()
        {
            if (_newMainMenu.GetPopupManager().IsShow(typeof(TrickLearnConfirmPopup)))
            {
                _confirmaionPopup.OnNoButtonPress();
            }
            else if (_newMainMenu.GetPopupManager().IsShowAnyPopup())
            {
                _newMainMenu.GetPopupManager().HideLastPopup();
            }
            else
            {
                OnBackButtonClick();
            }
        }

        /// <summary>
        /// confirm is the popup's answer. A purchase succeeds only when the picked trick has a
        /// pattern and the balance covers the price for its rank. A rank other than BASIC or
        /// ADVANCE never succeeds.
        /// </summary>
        private void OnConfirmBuyTrick(bool confirm)
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            bool successBuyTrick = false;

            if (confirm)
            {
                GesturePattern gestruePattern = _trickDataManager.GetGesturePattern(_selectedTrick);
                if (gestruePattern != null)
                {
                    if (_trickRank == ETrickRank.ADVANCE)
                    {
                        // ADVANCE tricks are paid from m_wrenchCoin through ConsumeWrenches at
                        // _diamondPrice. A shortfall is reported to the menu as not enough
                        // diamonds.
                        successBuyTrick = playerProfile.m_wrenchCoin >= _diamondPrice;
                        if (successBuyTrick)
                        {
                            playerProfile.ConsumeWrenches(_diamondPrice);
                        }
                        else
                        {
                            _newMainMenu.OnNotEnoughDiamonds();
                        }
                    }
                    else if (_trickRank == ETrickRank.BASIC)
                    {
                        // BASIC tricks are paid from m_nutCoin at _coinPrice. For example, a
                        // balance of 50 against a price of 80 fails and calls OnNotEnoughCoins.
                        successBuyTrick = playerProfile.m_nutCoin >= _coinPrice;
                        if (successBuyTrick)
                        {
                            playerProfile.ConsumeCoins(_coinPrice);
                        }
                        else
                        {
                            _newMainMenu.OnNotEnoughCoins();
                        }

                    }

                    if (successBuyTrick)
                    {
                        // The trick is granted before the popup and card changes, and the profile
                        // is saved only after all of them.
                        playerProfile.AddOwnTrick(_selectedTrick);
                        string trickName = GameLocalizationManager.GetTranslateText(gestruePattern.name);
                        _getTrickPopUp.Show();
                        _getTrickPopUp.Setting(trickName, 2.0f, gestruePattern);

                        // The bought card is hidden and every other pooled card, inactive ones
                        // included, is turned face up.
                        for (int i = 0; i < _trickCardButtonPool.Count; ++i)
                        {
                            GameObject gameobject = _trickCardButtonPool[i];
                            TrickCard trickCard = gameobject.GetComponent(typeof(TrickCard)) as TrickCard;
                            if (trickCard.m_trick == _selectedTrick)
                            {
                                gameobject.SetActive(false);
                            }
                            else
                            {
                                trickCard.RevealCard();
                            }
                        }

                        playerProfile.SaveProfile();

                        AchievementTracker achievementTracker = ApplicationFactory.GetAchievementTracker();
                        // The achievement check runs only when the factory returns a tracker.
                        if (achievementTracker != null)
                        {
                            achievementTracker.TestWithLocalProfile();
                        }
                    }
                }
            }

            // Covers a declined popup, a shortfall and an unsupported rank alike. The first card
            // showing the picked trick is sent back to its place in the grid.
            if (!successBuyTrick)
            {
                GesturePattern gestruePattern = _trickDataManager.GetGesturePattern(_selectedTrick);
                if (gestruePattern != null)
                {
                    for (int i = 0; i < _trickCardButtonPool.Count; ++i)
                    {
                        GameObject gameobject = _trickCardButtonPool[i];
                        TrickCard trickCard = gameobject.GetComponent(typeof(TrickCard)) as TrickCard;
                        if (trickCard.m_trick == _selectedTrick)
                        {
                            trickCard.EndMoveBackToOriginal();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a picked card finishes moving to the centre. It opens the confirm popup with
        /// that card's rank.
        /// </summary>
        private void CardFinishedTween(TrickCard card)
        {
            _newMainMenu.GetPopupManager().ShowPopup(typeof(TrickLearnConfirmPopup), card.m_rank);
        }
        /// <summary>
        /// Records the choice and starts the move-to-centre tween on the first card with that
        /// trick. The confirm popup only appears once the tween finishes.
        /// </summary>
        private void OnSelectTrickCard(ETrick trick)
        {
            _selectedTrick = trick;

            for (int i = 0; i < _trickCardButtonPool.Count; ++i)
            {
                GameObject gameObject = _trickCardButtonPool[i];
                TrickCard trickCard = gameObject.GetComponent(typeof(TrickCard)) as TrickCard;
                if (trickCard.m_trick == trick)
                {
                    trickCard.BeginMoveToCenter();
                    // Removes any earlier tween-finished handler before adding it, so a card picked
                    // more than once holds a single handler.
                    trickCard.m_finishedTween -= CardFinishedTween;
                    trickCard.m_finishedTween += CardFinishedTween;
                    break;
                }
            }
        }

        /// <summary>
        /// Must be set before any back, escape or purchase handling, since those all go through
        /// _newMainMenu.
        /// </summary>
        public void SetINewMainMenu(INewMainMenu newMainMenu)
        {
            _newMainMenu = newMainMenu;
        }
        /// <summary>
        /// Only the rank and prices are used. show and parentObject are not read, and the object is
        /// always activated, which triggers OnEnable's rebuild.
        /// </summary>
        public void SetVisible(bool show, GameObject parentObject, ETrickRank trickRank, uint coinPrice, uint diamondPrice)
        {
            _coinPrice = coinPrice;
            _diamondPrice = diamondPrice;
            _trickRank = trickRank;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Going back returns to the deck-choice state.
        /// </summary>
        private void OnBackButtonClick()
        {
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
        }
    }
}
