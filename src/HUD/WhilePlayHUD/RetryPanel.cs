/*
 * Runs the continue prompt as a small state machine exposed through m_state. StartCountDown shows
 * the panel, starts the count-down panel and enters ES_COUNT_DOWN. From there Update moves to
 * ES_RETRY_FAILED when the count-down finishes, and a continue press picks ES_RETRY_SUCCESS or
 * ES_RETRY_FAILED by whether the player holds enough wrenches. Each outcome hides the panel, and
 * the game information must be set before a count-down starts or the button is pressed.
 */
using UnityEngine;
using Fenrivel;


namespace Fenrivel.HUD.WhilePlayHUD
{
    [RequireComponent(typeof(UIPanel))]
    public class RetryPanel : EventMonoBehavior
    {
        public enum EState
        {
            ES_IDLE
            , ES_COUNT_DOWN
            , ES_RETRY_SUCCESS
            , ES_RETRY_FAILED
        }

        public CountDownPanel m_countDownPanel;
        public ButtonCallBack _continueButtonCallback;
        private UIPanel _uiPanel;
        private UILabel _wrenchCount;
        public EState m_state { get; private set; }
        IGameInformation _gameInformation;

        void Awake()
        {
            // The wrench label is looked up along ContinueButton/WrenchPanel/WrenchNumber; if any
            // step is missing it stays null.
            Transform t = transform.FindChild("ContinueButton");
            if (t)
            {
	            t = t.FindChild ("WrenchPanel");
	            if (t)
	            {
		            t = t.FindChild ("WrenchNumber");
		            if (t)
		            {
			            _wrenchCount = t.GetComponent (typeof(UILabel)) as UILabel;
		            }
	            }
            }
            
            if (_continueButtonCallback != null)
            {
                // Added with +=, so other handlers on the button are kept.
                _continueButtonCallback.m_OnPress += OnGameContinuelick;
            }

            m_state = EState.ES_IDLE;
        }

        void Start()
        {
            InitializeEventClient();
        }

        public void SetGameInformation(IGameInformation gameInformation)
        {
            _gameInformation = gameInformation;
        }

        void OnGameContinuelick(bool isPressed)
        {
            // The outcome is decided on press: 5 wrenches against 3 needed gives success, 2
            // against 3 gives failure. Any callback, press or release, hides the panel.
            if (isPressed)
            {
                if (_gameInformation.m_totalWrenchCounts >= _gameInformation.m_wrenchNumberToContinue)
                {
                    m_state = EState.ES_RETRY_SUCCESS;
                }
                else
                {
                    m_state = EState.ES_RETRY_FAILED;
                }
            }

            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public void StartCountDown(float countDownTime)
        {
            // A zero or negative time fails at once without showing the panel.
            if (countDownTime <= 0)
            {
                m_state = EState.ES_RETRY_FAILED;
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            {
                m_countDownPanel.StartCountDown(countDownTime);
                m_countDownPanel.m_showFinishCountDownSprite = false;
                m_state = EState.ES_COUNT_DOWN;
            }

            // Shows the cost, for example "X3" when three wrenches are needed.
            _wrenchCount.text = "X" + _gameInformation.m_wrenchNumberToContinue;
        }

        /// <summary>
        /// Hides the panel without touching m_state, so a running count-down leaves it at
        /// ES_COUNT_DOWN.
        /// </summary>
        public void EndCountDown()
        {
            gameObject.SetActive(false);
        }

        private void OnTimeOut()
        {
            m_state = EState.ES_RETRY_FAILED;
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Polling stops once the panel is hidden, because inactive objects get no Update.
        /// </summary>
        void Update()
        {
            if (m_state == EState.ES_COUNT_DOWN)
            {
                if (m_countDownPanel.IsCountDownFinished())
                {
                    OnTimeOut();
                }
            }
        }
    }
}
