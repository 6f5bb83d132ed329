/*
 * Runs the on-screen trick input: the player traces a pattern of targets in order before a
 * real-time deadline runs out. Update drives a four-state machine. OnTrickStart arms it, and
 * pressing the current side's button then activates it, building a random pattern and starting the
 * countdown shown on a slider. Finger input arrives through OnLeftFingerDrag and OnTargetHit.
 * Clearing every target plays the trick on the player and hides the panel on the next frame, while
 * a finger release or an expired deadline fails the trick. Reset tears the pattern down and
 * returns to IDLE, and SetPlayer must have been called before a pattern can complete.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.BikePlayer;
using Fenrivel.Trick;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class TrickButtonPanel : EventMonoBehavior
    {
        /// <summary>
        /// Chooses which side's button and targets are used; EstablishTrickPatternPanel keeps only
        /// this side's targets and hides the other side's.
        /// </summary>
        public enum ETrickMode 
        {
            LEFT_MODE = 0,
            RIGHT_MODE,
        }
        
        /// <summary>
        /// IDLE does nothing until OnTrickStart. WAIT_FOR_ACTIVATED polls the side button and
        /// ACTIVATED counts down the deadline. WAIT_FOR_DEACTIVATED hides the panel and resets on
        /// the next Update.
        /// </summary>
        private enum EState
        {
            IDLE = 0,
            WAIT_FOR_ACTIVATED,
            ACTIVATED,
            WAIT_FOR_DEACTIVATED,
        }
        
        /// <summary>
        /// Seconds of real time, counted from activation, that the player has to hit every target.
        /// </summary>
        private const float INITIAL_TRICK_ACTIVATE_DURATION = 2.5f;
        /// <summary>
        /// Passed to ComboSplineRenderer as the z offset of the drawn combo line.
        /// </summary>
        private const float LINE_OFFSET_Z = 2.0f;
        /// <summary>
        /// Pattern targets are named as a side prefix plus an order number, such as "L2". Names are
        /// tested with Contains and the left prefix is checked first, so a name holding both
        /// letters counts as left.
        /// </summary>
        private const string LEFT_TARGET_PREFIX = "L";
        private const string RIGHT_TARGET_PREFIX = "R";
        
        public ETrickMode m_trickMode = ETrickMode.LEFT_MODE;
        /// <summary>
        /// One prefab is picked at random on each activation, and the list must be assigned before
        /// then because its Count is read.
        /// </summary>
        public List<GameObject> m_trickPrefabs  {get;  set;}
        public bool m_touchScreenVersion {get; set;}
        
        /// <summary>
        /// Compared against Time.realtimeSinceStartup on every ACTIVATED frame, both for the slider
        /// and for expiry.
        /// </summary>
        private float _trickActivateDeadline = 0.0f;
        private FKUIButton _leftButton;
        private FKUIButton _rightButton;
        private FKUIButton _centerButton;
        private BikePlayer.Player _player;
        /// <summary>
        /// Targets still to hit, in ascending order number, where index 0 is always the target
        /// expected next. Only the list for m_trickMode is filled.
        /// </summary>
        private List<TrickTarget> _leftTrickTargetList;
        private List<TrickTarget> _rightTrickTargetList;
        private UIPanel _buttonPanel;
        /// <summary>
        /// The panel of the instantiated pattern prefab; Reset destroys it, and it is null whenever
        /// no pattern exists.
        /// </summary>
        private UIPanel _currentTrickPanel;
        private UISlider _trickExpireProgressBar = null;
        private ComboSplineRenderer _comboSplineRenderer;
        private EState _state = EState.IDLE;
        /// <summary>
        /// The trick handed to PlayTrick once the pattern is cleared.
        /// </summary>
        private ETrick _currentTrick;

        public void SetPlayer(BikePlayer.Player player)
        {
            _player = player;
        }   
        
        // Use this for initialization
        void Start () 
        {
            InitializeEventClient();
            _leftTrickTargetList = new List<TrickTarget>();
            _rightTrickTargetList = new List<TrickTarget>();
            
            // Buttons are matched by GameObject name, so a missing name leaves its field null, and
            // Update reads the side button's m_pressed without a null check.
            Component[] uiButtons = GetComponentsInChildren(typeof(FKUIButton));
            foreach (FKUIButton uiButton in uiButtons)
            {
                if(uiButton.name == "LeftButton")
                {
                    _leftButton = uiButton;   
                }
                else if(uiButton.name == "RightButton")
                {
                    _rightButton = uiButton;   
                }
                else if(uiButton.name == "CenterButton")
                {
                    _centerButton = uiButton;   
                }
            }
            
            Component[] uiPanels = GetComponentsInChildren(typeof(UIPanel));
            foreach (UIPanel uiPanel in uiPanels)
            {
                if(uiPanel.name == "TrickButtonPanel")
                {
                    _buttonPanel = uiPanel;
                }
            }
            
            // The first UISlider found among the children is used as the countdown bar and starts
            // full.
            _trickExpireProgressBar = GetComponentInChildren(typeof(UISlider)) as UISlider;   
            if(_trickExpireProgressBar != null)
            {
                _trickExpireProgressBar.sliderValue = 1.0f;
            }
            
            _comboSplineRenderer = new ComboSplineRenderer(
                GetComponent<LineRenderer>(),
                10,
                LINE_OFFSET_Z);
              
            // With no pattern built yet, Reset only clears the spline and sets IDLE.
            Reset();
        }

        /// <summary>
        /// Clears any previous lists and spline points, then instantiates a random pattern prefab
        /// as a child and sorts its targets per side by order number. It keeps the current side's
        /// targets, highlights the first one, and feeds their positions to the spline.
        /// </summary>
        private void EstablishTrickPatternPanel()
        {
            _leftTrickTargetList.Clear();
            _rightTrickTargetList.Clear();
            _comboSplineRenderer.Clear();
            
            // With no prefabs the lists stay empty, nothing is highlighted, and _currentTrick
            // keeps its previous value.
            if(m_trickPrefabs.Count == 0)
            {  
                return ;
            }
            
            // Keyed by the parsed order number so iteration follows the numbers, not the hierarchy
            // order. A duplicate number on one side throws from Add, and a leftover suffix that is
            // not an integer throws from int.Parse.
            SortedDictionary<int, TrickTarget> leftTargetDic = new SortedDictionary<int, TrickTarget>();
            SortedDictionary<int, TrickTarget> rightTargetDic = new SortedDictionary<int, TrickTarget>();
            // The int overload excludes the maximum, so the index always falls in [0, Count).
            int randIndex = Random.Range(0, m_trickPrefabs.Count);
            
            GameObject trickTargetObj = NGUITools.AddChild(base.gameObject, m_trickPrefabs[randIndex]);
            
            TrickPanelInfo trickPanelInfo = trickTargetObj.GetComponent(typeof(TrickPanelInfo)) as TrickPanelInfo;
            if(trickPanelInfo != null)
            {
                _currentTrick = trickPanelInfo.m_trick;
            }   
            else
            {
                // Prefabs without a TrickPanelInfo fall back to TRICK1.
                _currentTrick = ETrick.TRICK1;
            }
            
            Component[] trickTargetsPanel = trickTargetObj.GetComponentsInChildren(typeof(TrickTarget));
            foreach (TrickTarget trickTarget in trickTargetsPanel)
            {
                string targetOrderName = trickTarget.name;
                
                if(trickTarget.name.Contains(LEFT_TARGET_PREFIX))
                {
                    targetOrderName = targetOrderName.Replace(LEFT_TARGET_PREFIX, string.Empty);   
                    leftTargetDic.Add(int.Parse(targetOrderName), trickTarget);
                }
                else if(trickTarget.name.Contains(RIGHT_TARGET_PREFIX))
                {
                    targetOrderName = targetOrderName.Replace(RIGHT_TARGET_PREFIX, string.Empty);
                    rightTargetDic.Add(int.Parse(targetOrderName), trickTarget);
                }   
                // Every target starts unhighlighted, and ActivateNextTarget later lights only the
                // head of the kept list.
                trickTarget.m_active = false;    
            }
            
            _currentTrickPanel = trickTargetObj.GetComponent(typeof(UIPanel)) as UIPanel;
            
            // The other side's targets are hidden and their widgets removed from the pattern
            // panel, but they stay under it until Reset destroys the whole pattern.
            if(m_trickMode == ETrickMode.LEFT_MODE)
            {
                foreach(KeyValuePair<int, TrickTarget> leftTargetPair in leftTargetDic)
                {
                    _leftTrickTargetList.Add(leftTargetPair.Value);
                }
                
                foreach(KeyValuePair<int, TrickTarget> rightTargetPair in rightTargetDic)
                {
                    DestroyHitTarget(rightTargetPair.Value.gameObject);
                }
            }
            else
            {
                foreach(KeyValuePair<int, TrickTarget> rightTargetPair in rightTargetDic)
                {
                    _rightTrickTargetList.Add(rightTargetPair.Value);
                }
                
                foreach(KeyValuePair<int, TrickTarget> leftTargetPair in leftTargetDic)
                {
                    DestroyHitTarget(leftTargetPair.Value.gameObject);
                }
            }
            
            // Positions are read from _rightTrickTargetList in its sorted order, matching the
            // index-0 removal paired with RemoveFirstComboPoint in OnTargetHit.
            List<Vector3> targetPositions = new List<Vector3>();
            foreach (TrickTarget targetTrick in _rightTrickTargetList)
            {
                targetPositions.Add(targetTrick.transform.position);
            }   
            _comboSplineRenderer.SetComboPoints(targetPositions);
            
            ActivateNextTarget();
        } 
        
        /// <summary>
        /// Lights the head of each list; after OnTargetHit removes index 0, the new head becomes
        /// the highlighted target.
        /// </summary>
        private void ActivateNextTarget()
        {
            if(_leftTrickTargetList.Count > 0)
            {
                _leftTrickTargetList[0].m_active = true;   
            }
            
            if(_rightTrickTargetList.Count > 0)
            {
                _rightTrickTargetList[0].m_active = true;   
            }
        }
        
        /// <summary>
        /// Objects without a UIWidget are left as they are. The call needs _currentTrickPanel to be
        /// set, because the widget is detached from it.
        /// </summary>
        private void DestroyHitTarget(GameObject hitTrickTarget)
        {
            UIWidget uiWidget = hitTrickTarget.GetComponent(typeof(UIWidget)) as UIWidget;
            if(uiWidget != null)
            {
                NGUITools.SetActive(hitTrickTarget, false);
                _currentTrickPanel.RemoveWidget(uiWidget);
            }
        }
        
        /// <summary>
        /// Both enum values return a list; null comes back only if m_trickMode holds a value
        /// outside the enum.
        /// </summary>
        private List<TrickTarget> GetListTrickTarget()
        {
            if(m_trickMode == ETrickMode.RIGHT_MODE)
            {
                return _rightTrickTargetList;
            }
            else if(m_trickMode == ETrickMode.LEFT_MODE)
            {
                return _leftTrickTargetList;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Lifting the finger while targets remain counts as a failure and discards the pattern.
        /// With an empty list, as after Reset, it does nothing.
        /// </summary>
        public void OnLeftFingerReleased()
        {
            List<TrickTarget> trickTargetList = GetListTrickTarget();
            if(trickTargetList != null && trickTargetList.Count > 0)
            {
                OnTrickFailed();
                Reset();
            }
        }
        
        /// <summary>
        /// Only the head target's collider is tested, so targets must be touched in order, and the
        /// finger position must be in the same world space as the collider bounds. The spline's
        /// finger point updates on every drag while targets remain, hit or not.
        /// </summary>
        public void OnLeftFingerDrag(Vector3 leftFingerPosition)
        {
            List<TrickTarget> listTrickTarget = GetListTrickTarget();
            if(listTrickTarget != null)
            {
                if(listTrickTarget.Count > 0)
                {
                    TrickTarget trickTarget = listTrickTarget[0];
                    GameObject trickTargetObject = trickTarget.gameObject;
                    
                    // Each target needs a Collider, otherwise GetComponent returns null and
                    // .bounds throws.
                    if(trickTargetObject.GetComponent<Collider>().bounds.Contains(leftFingerPosition))
                    {
                        OnTargetHit(trickTargetObject);
                    }
                    
                    _comboSplineRenderer.SetFingerPoint(leftFingerPosition);
                }
            }
        }
        
        /// <summary>
        /// Example with targets R1, R2, R3: hitting R1 removes it and lights R2, and after R3 the
        /// list is empty, so the trick plays and OnTrickEnd runs. A target that is not the head is
        /// not removed, but the hit event is still sent.
        /// </summary>
        public void OnTargetHit(GameObject trickTargetObject)
        {
            TrickTarget trickTarget = trickTargetObject.GetComponent(typeof(TrickTarget)) as TrickTarget;
            if(trickTarget != null)
            {
                List<TrickTarget> listTrickTarget = GetListTrickTarget();
                // The target is matched by name rather than by reference.
                if(listTrickTarget.Count > 0 && listTrickTarget[0].name == trickTarget.name)
                {
                    DestroyHitTarget(trickTargetObject);
                    listTrickTarget.RemoveAt(0);
                    _comboSplineRenderer.RemoveFirstComboPoint();
                }
                
                SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);
                
                ActivateNextTarget();   
                
                if(listTrickTarget.Count == 0)
                {
                    _player.PlayTrick(_currentTrick);
                    OnTrickEnd();
                }
            }
        }
        
        /// <summary>
        /// Shows the panel and the button panel, hides the countdown, and shows only the current
        /// side's button so that Update can wait for it to be pressed.
        /// </summary>
        public void OnTrickStart()
        {
            NGUITools.SetActiveSelf(gameObject, true);
            NGUITools.SetActive(_buttonPanel.gameObject, true);
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, false);
            
            _state = EState.WAIT_FOR_ACTIVATED;
            
            if(m_trickMode == ETrickMode.LEFT_MODE)
            {
                NGUITools.SetActive(_leftButton.gameObject, true);
                NGUITools.SetActive(_rightButton.gameObject, false);
            }
            else if(m_trickMode == ETrickMode.RIGHT_MODE)
            {
                NGUITools.SetActive(_leftButton.gameObject, false);
                NGUITools.SetActive(_rightButton.gameObject, true);
            }
        }
        
        /// <summary>
        /// Only changes the state; the next Update hides the object and calls Reset, so teardown
        /// happens outside the hit handling that called this.
        /// </summary>
        public void OnTrickEnd()
        {
            _state = EState.WAIT_FOR_DEACTIVATED;   
        }

        /// <summary>
        /// Only hides the bar and reports the failure; callers reset the pattern and state
        /// themselves.
        /// </summary>
        public void OnTrickFailed()
        {
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, false);
            SendEvent(EMTBEventType.TRICK_EVENT_FAILED);
        }
        
        public void SetPanelActive(bool activated)
        {
            NGUITools.SetActive(gameObject, activated);
        }
        
        /// <summary>
        /// Hides the remaining targets, detaches the pattern widget from this object's UIPanel,
        /// destroys the pattern object and clears both lists. A second call with no pattern only
        /// clears the spline and sets IDLE.
        /// </summary>
        private void Reset()
        {
            if(_currentTrickPanel != null)
            {
                foreach(TrickTarget trickTarget in _leftTrickTargetList)
                {
                    DestroyHitTarget(trickTarget.gameObject);
                }
                
                foreach(TrickTarget trickTarget in _rightTrickTargetList)
                {
                    DestroyHitTarget(trickTarget.gameObject);
                }
                
                // This object must carry a UIPanel, since RemoveWidget is called on it without a
                // check.
                UIPanel uiMainPanel = gameObject.GetComponent(typeof(UIPanel)) as UIPanel;
                UIWidget uiWidget = _currentTrickPanel.GetComponent(typeof(UIWidget)) as UIWidget;
                uiMainPanel.RemoveWidget(uiWidget);
                NGUITools.Destroy(_currentTrickPanel.gameObject);
                _leftTrickTargetList.Clear();
                _rightTrickTargetList.Clear();
                _currentTrickPanel = null;
            }
            _comboSplineRenderer.Clear(); 
            _state = EState.IDLE;
        }
        
        /// <summary>
        /// Sets ACTIVATED, builds the pattern, sends OnPress(false) to each button found, swaps the
        /// button panel for the countdown bar, and raises the activation event.
        /// </summary>
        private void Activate()
        {
            _state = EState.ACTIVATED;
            EstablishTrickPatternPanel();
            
            if(_leftButton != null)
            {
                _leftButton.OnPress(false);
            }
            
            if(_rightButton != null)
            {
                _rightButton.OnPress(false);
            }
            
            if(_centerButton != null)
            {
                _centerButton.OnPress(false);
            }
                      
            NGUITools.SetActive(_buttonPanel.gameObject, false);
            NGUITools.SetActive(_trickExpireProgressBar.gameObject, true);
            
            SendEvent(EMTBEventType.TRICK_INPUT_ACTIVATED);
            
            // An absolute deadline in real time, not a remaining duration.
            _trickActivateDeadline = Time.realtimeSinceStartup + INITIAL_TRICK_ACTIVATE_DURATION;
        }
        
        void Update () 
        {
            if(enabled)
            {
                switch(_state)
                {
                case EState.WAIT_FOR_ACTIVATED:
                    
                    if((m_trickMode == ETrickMode.LEFT_MODE && _leftButton.m_pressed) ||
                       (m_trickMode == ETrickMode.RIGHT_MODE && _rightButton.m_pressed))
                    {
                        Activate();
                    }
                    break;
                case EState.ACTIVATED:
                    // Example: at 1.0 s after activation, (2.5 − 1.0) / 2.5 = 0.6; after the
                    // deadline the Max clamp keeps the value at 0.
                    float progress = _trickActivateDeadline - Time.realtimeSinceStartup;
                    progress = Mathf.Max(0.0f, progress);
                    progress = progress / INITIAL_TRICK_ACTIVATE_DURATION;
                    _trickExpireProgressBar.sliderValue = progress;
                    
                    // Unlike completion, expiry leaves this object active with the button panel
                    // hidden, and OnTrickStart must be called to show the buttons again.
                    if(Time.realtimeSinceStartup > _trickActivateDeadline)
                    {
                        OnTrickFailed();
                        Reset();
                    }
                    break;
                case EState.WAIT_FOR_DEACTIVATED:
                    // Hides the whole panel first, then Reset returns the state to IDLE.
                    NGUITools.SetActive(gameObject, false);
                    Reset();
                    break;
                }
            }   
        }
    }
}
