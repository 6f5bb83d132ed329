/*
 * Tracks whether the tilt and HUD tutorials still need playing and starts the one matching the
 * current input type. Instances come only from the static Deserialize, which defaults both flags
 * to true; Initialize must then be called with the dependencies. While a tutorial runs, difficulty
 * updates are off and the level constructor starts with the tutorial. The TURTORIAL_SUCCESSFUL
 * event turns both back and clears both flags. Checkpoint events go to GameAnalytics once per
 * checkpoint, and Serialize writes the flags into a caller's dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Events.Trigger;
using Fenrivel.Factory;
using Fenrivel.Level;
using Fenrivel.Trick;
using Fenrivel.Setting;
using Fenrivel.BikePlayer.Profile;
using GameAnalyticsSDK.Events;

namespace Fenrivel
{
    public class TutorialManager 
    {
        private LevelConstructor _levelConstructor;

        public bool m_playTutorialTilt
        {
            get {return _playTutorialTilt;}
            set {_playTutorialTilt = value;}
        }

        public bool m_playTutorialHUD
        {
            get {return _playTutorialHUD;}
            set {_playTutorialHUD = value;}
        }

        private bool _playTutorialTilt;
        private bool _playTutorialHUD;

        private IGameDifficultyInfo _iGameDifficultyInfo;
        private InputSetting _inputSetting;
        private bool _isInitialize;
        private List<TriggerCheckPointEvent.ECheckPointName> _registeredCheckPoints;
        /// <summary>
        /// True only when the flag for the current input type is set. With tilt done but HUD
        /// pending, it is true for HUD input and false for tilting. Reading it needs _inputSetting,
        /// so not before Initialize.
        /// </summary>
        public bool m_isPlayingTutorial
        {
            get { return (m_playTutorialTilt == true && _inputSetting.m_inputType == EInputType.TILTING) ||
                    (m_playTutorialHUD == true && _inputSetting.m_inputType == EInputType.HUD); }
        }

        /// <summary>
        /// Input types other than HUD and TILTING give NONE.
        /// </summary>
        public ETutorialType m_playingTutorialType
        {
            get
            {
                if(m_isPlayingTutorial)
                {
                    if(_inputSetting.m_inputType ==  EInputType.HUD)
                    {
                        return ETutorialType.HUD;
                    }
                    else if(_inputSetting.m_inputType == EInputType.TILTING)
                    { 
                        return ETutorialType.TILT;
                    }
                }
                return ETutorialType.NONE;
            }
        }

        private Trick.ETrick[] _tutorialTricks;
        private int _tutorialTrickIndex = 0;

        private TutorialManager()
        {
        }

        public void Initialize(IGameDifficultyInfo iGameDifficultyInfo, LevelConstructor levelConstructor, EventMonoBehavior parentEventMonoBehaviour, InputSetting inputSetting, bool tutorialDisable)
        {
            // Runs once; later calls are ignored.
            if(!_isInitialize)
            {
                _registeredCheckPoints = new List<TriggerCheckPointEvent.ECheckPointName>();
                _isInitialize = true;
                _iGameDifficultyInfo = iGameDifficultyInfo;
                _levelConstructor = levelConstructor;
                parentEventMonoBehaviour.RegisterCallBackForEvent(this.OnTutorialSuccessful, Events.EMTBEventType.TURTORIAL_SUCCESSFUL);
                parentEventMonoBehaviour.RegisterCallBackForIntEvent(this.OnCheckPointStart, Events.EMTBEventType.CHECK_POINT_START);
                _inputSetting = inputSetting;

                // Clears both flags in memory; they are stored only if Serialize is called
                // afterwards.
                if(tutorialDisable)
                {
                    m_playTutorialHUD = false;
                    m_playTutorialTilt = false;
                }
                // Depends on _inputSetting, which is assigned above.
                if(this.m_isPlayingTutorial)
                {
                    this.StartTutorial();
                }
            }
        }

        public void SetTutorialTricks(Trick.ETrick[] tutorialTricks)
        {
            // Restarts the cycle at the first trick of the new array.
            _tutorialTrickIndex = 0;
            _tutorialTricks = tutorialTricks;
        }

        public Trick.ETrick GetNextTutorialTrick()
        {
            // Cycles through the array, so three tricks give indexes 0, 1, 2, 0. SetTutorialTricks
            // must first have been called with a non-empty array.
            if(_tutorialTrickIndex >= _tutorialTricks.Length)
            {
                _tutorialTrickIndex = 0;
            }
            return _tutorialTricks[_tutorialTrickIndex++];
        }

        private void OnCheckPointStart(int checkPointInt)
        {
            TriggerCheckPointEvent.ECheckPointName checkpoint = (TriggerCheckPointEvent.ECheckPointName)checkPointInt;
            // Each checkpoint is sent once per manager instance, named "Tutorial:" plus the enum
            // member name.
            if(_registeredCheckPoints.Contains(checkpoint) == false)
            {
                _registeredCheckPoints.Add(checkpoint);

                // send to analytic
                GA_Design.NewEvent("Tutorial:" + checkpoint);
            }
        }

        private void StartTutorial()
        {
            // Checked again so a call when no tutorial applies changes nothing.
            if(m_isPlayingTutorial)
            {
                _iGameDifficultyInfo.m_enableUpdateDifficultyInfo = false;
                _levelConstructor.SetStartWithTutorial();
            }
        }

        public static void Deserialize( Dictionary<string, object> serializeDictionary, out TutorialManager tutorialManager)
        {
            PlayerProfile localPlayerProfile = ApplicationFactory.GetLocalPlayerProfile();

            tutorialManager = new TutorialManager();

            // Both tutorials stay pending when the dictionary is null or lacks the key, so a
            // player with no saved data plays them. Stored values must be bool.
            tutorialManager.m_playTutorialTilt = true;
            tutorialManager.m_playTutorialHUD = true;

            if(serializeDictionary != null &&
                serializeDictionary.ContainsKey("PlayTutorialTilt"))
            {
                tutorialManager._playTutorialTilt = (bool)serializeDictionary["PlayTutorialTilt"];
            }

            if(serializeDictionary != null &&
                serializeDictionary.ContainsKey("PlayTutorialHUD"))
            {
                tutorialManager._playTutorialHUD = (bool)serializeDictionary["PlayTutorialHUD"];
            }
        }

        public static void Serialize(TutorialManager tutorialManager, Dictionary<string, object> serializeDictionary)
        {
            // Dictionary.Add throws ArgumentException if either key is already present.
            serializeDictionary.Add("PlayTutorialTilt", tutorialManager.m_playTutorialTilt);
            serializeDictionary.Add("PlayTutorialHUD", tutorialManager.m_playTutorialHUD);
        }

        private void OnTutorialSuccessful()
        {
            Debug.Log("---------------------------- OnTutorialSuccessful() --------------------");

            // Finishing either tutorial marks both tilt and HUD done, re-enables difficulty
            // updates and clears the tutorial start on the level constructor.
            _iGameDifficultyInfo.m_enableUpdateDifficultyInfo = true;
            if (this.m_playTutorialTilt)
            {
                this.m_playTutorialTilt = false;
            }

            if (this.m_playTutorialHUD)
            {
                this.m_playTutorialHUD = false;
            }

            _levelConstructor.UnsetStartWithTutorial();
        }
    }
}
