/*
 * Shows a short-lived button for one booster type and reports its use as an event.
 * ShowBroosterButton activates this object with only the matching button visible and restarts a
 * three-second countdown. Update hides the object when the countdown reaches zero, and releasing
 * either button sends its activation event and hides the object at once.
 */
using UnityEngine;
using Fenrivel.Brooster;
using Fenrivel.HUD;
using Fenrivel.Online;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayBroosterButtonPanels : EventMonoBehavior
    {
        private const float BUTTON_DURATION = 3.0f;

        /// <summary>
        /// Both callbacks must be assigned in the inspector, because Start subscribes to their
        /// m_OnPress.
        /// </summary>
        [SerializeField]
        private ButtonCallBack _fastStartBroosterButtonCallBack;
        [SerializeField]
        private ButtonCallBack _secondChanceBroosterButtonCallBack;

        private float _duration = BUTTON_DURATION;
        
        void Start()
        {
            InitializeEventClient();
            _fastStartBroosterButtonCallBack.m_OnPress += OnPressUseFastStartBrooster;
            _secondChanceBroosterButtonCallBack.m_OnPress += OnPressUseSecondChanceBrooster;
        }
        
        public void ShowBroosterButton(BroosterInfo.EBroosterType broosterType)
        {
            print("ShowBroosterButton = ");
            gameObject.SetActive(true);

            // Any other booster type leaves both buttons as they were, but still shows the object
            // and restarts the timer.
            switch (broosterType)
            {
                case BroosterInfo.EBroosterType.EBT_FAST_START:
                    _fastStartBroosterButtonCallBack.gameObject.SetActive(true);
                    _secondChanceBroosterButtonCallBack.gameObject.SetActive(false);
                    break;
                case BroosterInfo.EBroosterType.EBT_SECOND_CHANCE:
                    _fastStartBroosterButtonCallBack.gameObject.SetActive(false);
                    _secondChanceBroosterButtonCallBack.gameObject.SetActive(true);
                    break;
            }

            // The timer restarts on every call; Update only runs while the object is active, so
            // the countdown does not advance while it is hidden.
            _duration = BUTTON_DURATION;
        }
        
        private void OnPressUseSecondChanceBrooster(bool pressed)
        {
            // Acts on release (pressed is false), not on press down.
            if (!pressed)
            {
                SendEvent(EMTBEventType.BROOSTER_SECOND_CHANCE_ACTIVATE);
                gameObject.SetActive(false);
            }
        }
        
        private void OnPressUseFastStartBrooster(bool pressed)
        {
            if (!pressed)
            {
                SendEvent(EMTBEventType.BROOSTER_FAST_START_ACTIVATE);
                gameObject.SetActive(false);
            }
        }
        
        void Update()
        {
            // Time.deltaTime is scaled time, so a zero time scale freezes the countdown.
            _duration -= Time.deltaTime;
            
            if(_duration <= 0.0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
