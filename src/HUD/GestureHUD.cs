/*
 * Runs the on-screen gesture input for tricks. Initialize lays out a grid of touch points and
 * three guide-line drawers. ShowHUD opens a timed session, and touches arriving through
 * OnGesturePointSelect move a small state machine forward, which Update advances every frame. In
 * normal mode the player touches the points of randomly picked patterns in order; in advance mode
 * any path is collected and matched against unlocked patterns on release. Each success either
 * opens the next pattern of the combo or ends the session, which hands the completed tricks and
 * leftover time to the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fenrivel.Events;
using Fenrivel.Trick;
using Fenrivel.Setting;

namespace Fenrivel.HUD
{
	public class GestureHUD : EventMonoBehavior 
	{
		private enum EHUDGestureState
		{
			EHGS_IDLE,
			EHGS_WAIT_FOR_FIRST_PRESSED,
			EHGS_DURING_DRAG,
			EHGS_PLAY_FAILED_HUD_ANIMATION,
			EHGS_PLAY_SUCCESS_HUD_ANIMATION
		}

		/// <summary>
		/// Seconds the fail phase lasts; the success phase uses half of it, 0.5 s.
		/// </summary>
		private const float ANIMATION_DURATION = 1.0f;

		public GesturePoint 		m_prefabGesturePoint;
		public GestureLineRenderer 	m_prefabGuideLine;
		public GestureLineRenderer 	m_prefabFailedGuideLine;
		public GestureLineRenderer 	m_prefabSuccessGuideLine;
		public TrailRenderer		m_prefabAnimateGuideLine;
		public UISlider 			m_progressBar;
		public UIPanel				m_tutorialPanel;

		/// <summary>
		/// True while a session is shown; together with a positive remaining duration it lets
		/// Update run the countdown and the guide-line updates.
		/// </summary>
		public bool 				m_showUI { get; private set; }

		/// <summary>
		/// Any active touch counts as held; during a drag, the first Update where this is false is
		/// treated as the finger lifting.
		/// </summary>
		public static bool IS_TOUCH 
		{
			get 
			{ 
				return Input.touchCount > 0;
			}
		}

		/// <summary>
		/// World units per UI pixel: 2 divided by the activeHeight of the parent UIRoot, which is
		/// looked up on first read. For example, an active height of 720 gives about 0.00278.
		/// Initialize passes this to the guide lines.
		/// </summary>
		public float				m_worldUnitPerPixelUnit
		{
			get
			{
				if(_uiRoot == null)
					_uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
				return 2f/_uiRoot.activeHeight;
			}
		}

		/// <summary>
		/// Tricks completed in the current session, in order; its count also selects the next entry
		/// of _pickPattern.
		/// </summary>
		private List<ETrick>		_successTricks;
		private GesturePoint[] 		_gesturePoints;
		private Transform			_cachTransform;
		private List<GesturePattern> _patterns;
		/// <summary>
		/// Position in _currentPattern.m_patterns of the last correctly hit point; int.MinValue
		/// means no point has been hit yet in normal mode.
		/// </summary>
		private int	 				_lastPlayerGestureInputIndex;
		private UIRoot				_uiRoot;
		private UISprite			_foregroundProgressBarSprite;
		private GestureGuideLine	_gestureGuideLine;
		private GestureGuideLine	_gestureFailedGuideLine;
		private GestureGuideLine	_gestureSuccessGuideLine;
		private GesturePattern		_currentPattern;
		private BikePlayer.Player	_player;
		/// <summary>
		/// _maxDuration is the full session time from game info; _currentDuration is what remains,
		/// and it carries over between the patterns of one combo.
		/// </summary>
		private float 				_maxDuration;
		private float				_currentDuration;
		private float 				_scoreMultiply;
		/// <summary>
		/// Extra attempts an unmatched advance-mode gesture gets before the session fails;
		/// Initialize sets it to 0.
		/// </summary>
		private int					_trickFailedAllowed;

		/// <summary>
		/// Small countdown that delays PrivateHideHud until a later Update after the UI is marked
		/// hidden.
		/// </summary>
		private float 				_delayBeforeHideHud;
		private bool				_isInitialize;
		private bool 				_advanceMode;

		private IRealTimeData 		_irealTimeData;
		private IGameInformation 	_gameInfo;

		/// <summary>
		/// Patterns picked for the current normal-mode combo, one per trick slot.
		/// </summary>
		private GesturePattern[] 	_pickPattern;
		private EHUDGestureState	_gestureState;
		private float 				_animationDuration;

		/// <summary>
		/// Point indexes (not IDs) touched in the current advance-mode gesture, in touch order,
		/// each at most once.
		/// </summary>
		private List<int>			_performingTrickPointIndexes = new List<int>();

		/// <summary>
		/// GesturePoint instances get this HUD as m_gestureHUD in Initialize; the mode read in
		/// Start picks the handler.
		/// </summary>
		public void OnGesturePointSelect(int id)
		{
			if(_advanceMode) OnAdvanceModeGesturePointSelect(id);
			else OnNormalModeGesturePointSelect(id);
		}

		/// <summary>
		/// Linear search from a point ID to its array index, or -1 when no point has that ID.
		/// </summary>
		private int GetPointIndexFromID(int id)
		{
			for(int i=0; i<_gesturePoints.Length; i++)
			{
				if(_gesturePoints[i].m_ID == id) return i;
			}
			return -1;
		}

		private void OnAdvanceModeGesturePointSelect(int id)
		{
			print("OnAdvanceModeGesturePointSelect id = " + id);
			if(_gameInfo.m_gameManagerState == GameManager.EState.PAUSE) return;
			// Touches count only while a session waits for input or a drag is under way.
			if(_gestureState != EHUDGestureState.EHGS_DURING_DRAG && _gestureState != EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED) return;
		
			int pointIndex = GetPointIndexFromID(id);
			// A point joins the path only once, so repeats are ignored. The guide line is redrawn
			// through every point chosen so far, and the first hit moves the state to DURING_DRAG.
			if(pointIndex >=0 && !_performingTrickPointIndexes.Contains(pointIndex))
			{
				GesturePoint gesturePoint = GetGesturePoint(id);
				gesturePoint.StopAnimation();

				_performingTrickPointIndexes.Add(pointIndex);
				_gestureGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
				_gestureState = EHUDGestureState.EHGS_DURING_DRAG;
				SendEvent(EMTBEventType.TRICK_INPUT_TARGET_HIT);
			}
		}

		private void OnNormalModeGesturePointSelect(int id)
		{
			if(_gameInfo.m_gameManagerState == GameManager.EState.PAUSE) return;
			if(_gestureState != EHUDGestureState.EHGS_DURING_DRAG && _gestureState != EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED) return;

			// Once started, only the next point of the pattern counts, and wrong points are
			// ignored rather than failed. For pattern {0,4,8}: hitting 0 sets the index to 0 and
			// animates 4; hitting 4 sets it to 1 and animates 8; hitting 8 reaches Length - 1 and
			// succeeds.
			if(_lastPlayerGestureInputIndex != int.MinValue)
			{
				if(_currentPattern.m_patterns[_lastPlayerGestureInputIndex + 1] == id)
				{
					GesturePoint gesturePoint = GetGesturePoint(id);
					gesturePoint.StopAnimation();
					
					_lastPlayerGestureInputIndex++;
					if(_lastPlayerGestureInputIndex == _currentPattern.m_patterns.Length - 1)
					{
						OnPlayTrickSuccess(_currentPattern.m_trick);
					}
					else
					{
						GesturePoint nextGesturePoint = GetGesturePoint(_currentPattern.m_patterns[_lastPlayerGestureInputIndex+1]);
						nextGesturePoint.PlayAnimation(false);
					}
					SendEvent( EMTBEventType.TRICK_INPUT_TARGET_HIT);
				}
			}
			else
			{
				// The first touch must be the pattern's first point; anything else leaves the
				// state at WAIT_FOR_FIRST_PRESSED.
				if(_currentPattern.m_patterns[0] == id)
				{
					SendEvent( EMTBEventType.TRICK_INPUT_TARGET_HIT);
					GesturePoint gesturePoint = GetGesturePoint(id);
					gesturePoint.StopAnimation();
					
					GesturePoint nextGesturePoint = GetGesturePoint(_currentPattern.m_patterns[1]);
					nextGesturePoint.PlayAnimation(false);
					
					_lastPlayerGestureInputIndex = 0;

					_gestureState = EHUDGestureState.EHGS_DURING_DRAG;
				}
			}
		}

		public void ShowTutorial()
		{
			m_tutorialPanel.alpha = 1f;
		}

		/// <summary>
		/// Shows one normal-mode pattern. It animates only the starting point and activates just
		/// the points the pattern uses, indexing _gesturePoints by ID. That ID equals the array
		/// index for the row-major IDs GestureManager builds.
		/// </summary>
		private void PrivateShowHUD(GesturePattern pattern, float duration)
		{
			m_showUI = true;
			_currentPattern = pattern;
			_currentDuration = duration;

			m_tutorialPanel.alpha = 0f;

			_lastPlayerGestureInputIndex = int.MinValue;

			GesturePoint fromPoint = GetGesturePoint(_currentPattern.m_patterns[0]);
			fromPoint.PlayAnimation(false);

			for(int i=0; i<_currentPattern.m_patterns.Length; i++)
			{
				int id = _currentPattern.m_patterns[i];
				_gesturePoints[id].gameObject.SetActive(true);
			}
			_gestureGuideLine.DrawGuideLine(_currentPattern);

			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;

			m_progressBar.gameObject.SetActive(true);
			// A white bar undoes the red colour set when a session failed.
			_foregroundProgressBarSprite.color = new Color(1.0f, 1.0f, 1.0f);
		}

		/// <summary>
		/// Clears the previous success line, then resets and hides every point, so the next pattern
		/// starts from a blank grid.
		/// </summary>
		private void PrepareGesturePointsForShowHUD()
		{
			_gestureSuccessGuideLine.StopDrawGuideLine();
			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;

			for(int i=0; i<_gesturePoints.Length; i++)
			{
				_gesturePoints[i].Reset();
				_gesturePoints[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Fills pickPatterns with count patterns, growing the array when it is null or too short.
		/// With enough patterns, it draws from a copy and removes each pick so nothing repeats, and
		/// nulls slots past count in a larger reused array. With fewer patterns than count it draws
		/// with repetition; e.g. 2 patterns for count 3 must repeat one. _patterns must not be
		/// empty.
		/// </summary>
		private void RandomPickPattern(int count, ref GesturePattern[] pickPatterns)
		{
			if(pickPatterns == null || pickPatterns.Length < count)
				pickPatterns = new GesturePattern[count];
			if(_patterns.Count >= count)
			{
				var pattern = new List<GesturePattern>(_patterns);
				for(int i=0; i<pickPatterns.Length; i++)
				{
					if(i < count)
					{
						int index = UnityEngine.Random.Range(0, pattern.Count);
						pickPatterns[i] = pattern[index];
						pattern.RemoveAt(index);
					}
					else
					{
						pickPatterns[i] = null;
					}
				}
			}
			else
			{
				for(int i=0; i<count; i++)
				{
					int index = UnityEngine.Random.Range(0, _patterns.Count);
					pickPatterns[i] = _patterns[index];
				}
			}
		}

		/// <summary>
		/// Runs after a success animation and passes the remaining _currentDuration on, so the
		/// whole combo shares one timer. Normal mode takes _pickPattern at the current success
		/// count; e.g. after one success it takes the second picked pattern.
		/// </summary>
		private void PrepareHUDForNextTrickPlay()
		{
			PrepareGesturePointsForShowHUD();
			
			if(_advanceMode)
			{
				PrivateShowAdvanceHUD(_currentDuration);
			}
			else
			{
				GesturePattern pattern = _pickPattern[_successTricks.Count];
				PrivateShowHUD(pattern, _currentDuration);
			}
		}

		/// <summary>
		/// Advance mode shows and animates every point, since any path may form a trick, and draws
		/// no guide line before the first touch.
		/// </summary>
		private void PrivateShowAdvanceHUD(float duration)
		{
			m_showUI = true;
			_currentDuration = duration;
			
			m_tutorialPanel.alpha = 0f;
			
			_lastPlayerGestureInputIndex = int.MinValue;
			
			for(int i=0; i<_gesturePoints.Length; i++)
			{
				GesturePoint point = _gesturePoints[i];
				point.gameObject.SetActive(true);
				point.PlayAnimation(true);
			}
			
			m_progressBar.gameObject.SetActive(true);
			_foregroundProgressBarSprite.color = new Color(1.0f, 1.0f, 1.0f);
			
			_gestureState = EHUDGestureState.EHGS_WAIT_FOR_FIRST_PRESSED;
		}

		/// <summary>
		/// Opens a normal-mode session with the first pattern whose trick matches, using a full
		/// timer; an unknown trick does nothing and sends no event.
		/// </summary>
		public void ShowHUD(ETrick trick)
		{
			GesturePattern resultPattern = null;
			foreach(var element in _patterns)
			{
				if(element.m_trick == trick)
				{
					resultPattern = element;
					break;
				}
			}

			if(resultPattern != null)
			{
				PrivateShowHUD(resultPattern, _maxDuration);
				SendEvent(EMTBEventType.TRICK_INPUT_ACTIVATED);
			}
		}

		/// <summary>
		/// Normal mode picks m_trickComboMax patterns and opens the first; advance mode needs no
		/// pick.
		/// </summary>
		public void ShowHUD()
		{
			if(_patterns.Count > 0)
			{
				if(_advanceMode) 
				{
					PrivateShowAdvanceHUD(_maxDuration);
				}
				else
				{
					RandomPickPattern(_gameInfo.m_trickComboMax, ref _pickPattern);
					ShowHUD(_pickPattern[0].m_trick);
				}
			}
		}

		/// <summary>
		/// Visual teardown in PrivateHideHud follows on a later Update through _delayBeforeHideHud.
		/// </summary>
		public void HideHUD()
		{
			m_showUI = false;
			_delayBeforeHideHud = 0.1f;
			
			m_tutorialPanel.alpha = 0f;
			_gestureState = EHUDGestureState.EHGS_IDLE;
		}

		/// <summary>
		/// Starts the 1 s fail phase. In advance mode the fail line follows the touched path,
		/// untouched points are hidden and touched ones play the fail effect. In normal mode the
		/// whole pattern is drawn and every visible point fails.
		/// </summary>
		public void PlayFailAnimation()
		{
			_animationDuration = ANIMATION_DURATION;

			_gestureGuideLine.StopDrawGuideLine();
			if(_advanceMode)
			{
				_gestureFailedGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
			}
			else
			{
				_gestureFailedGuideLine.DrawGuideLine(_currentPattern);
			}

			for(int i=0; i<_gesturePoints.Length; i++)
			{
				GesturePoint point = _gesturePoints[i];

				if(_advanceMode)
				{
					if(!_performingTrickPointIndexes.Contains(i))
					{
						point.gameObject.SetActive(false);
					}
					else
					{
						point.PlayFailAnimation();
					}
					continue;
				}
				else
				{

					if(!point.gameObject.activeSelf) continue;
					
					point.PlayAnimation(false);
					point.PlayFailAnimation();
				}
			}
		}

		/// <summary>
		/// Reads _performingTrickPointIndexes for the advance-mode path, so callers clear that list
		/// only afterwards.
		/// </summary>
		public void PlaySuccessAnimation()
		{
			_animationDuration = ANIMATION_DURATION * 0.5f;

			_gestureGuideLine.StopDrawGuideLine();
			if(_advanceMode)
			{
				_gestureSuccessGuideLine.DrawGuildLineWithPointArray(_performingTrickPointIndexes.ToArray());
			}
			else
			{
				_gestureSuccessGuideLine.DrawGuideLine(_currentPattern);
			}

			for(int i=0; i<_gesturePoints.Length; i++)
			{
				GesturePoint point = _gesturePoints[i];
				if(!point.gameObject.activeSelf) continue;

				point.PlayAnimation(false);
				point.PlaySuccessAnimation();
			}
		}

		private GesturePoint GetGesturePoint(int id) 
		{
			for(int i=0; i<_gesturePoints.Length; i++)
			{
				if(_gesturePoints[i].m_ID == id) return _gesturePoints[i];
			}
			return null;
		}

		/// <summary>
		/// Full teardown: stops all three lines, hides the bar, resets and hides every point, and
		/// forgets the session's tricks.
		/// </summary>
		private void PrivateHideHud()
		{
			_gestureGuideLine.StopDrawGuideLine();
			_gestureFailedGuideLine.StopDrawGuideLine();
			_gestureSuccessGuideLine.StopDrawGuideLine();
			m_progressBar.gameObject.SetActive(false);

			for(int i=0; i<_gesturePoints.Length; i++)
			{
				_gesturePoints[i].Reset();
				_gesturePoints[i].gameObject.SetActive(false);
			}
			_successTricks.Clear();
		}

		/// <summary>
		/// After the success phase, Update decides between the next pattern and ending the session.
		/// </summary>
		private void OnPlayTrickSuccess(ETrick trick)
		{
			_gestureGuideLine.StopDrawGuideLine();
			_successTricks.Add(trick);
			SendEvent(EMTBEventType.TRICK_INPUT_SUCESS);
	
			_gestureState = EHUDGestureState.EHGS_PLAY_SUCCESS_HUD_ANIMATION;
			PlaySuccessAnimation();
			_performingTrickPointIndexes.Clear();
		}

		/// <summary>
		/// With at least one trick done, the player performs them with the time left, clamped at 0,
		/// and the HUD hides; otherwise only END_TRICK_EVENT is sent.
		/// </summary>
		private void EndInputSession()
		{
			Debug.Log("EndInputSession()");

			if(_successTricks.Count > 0)
			{
				m_showUI = false;
				_delayBeforeHideHud = 0.1f;

				m_tutorialPanel.alpha = 0f;			
				
				_player.PlayTrickSequence(_successTricks, Mathf.Max(0f, _currentDuration));
				_gestureState = EHUDGestureState.EHGS_IDLE;
			}
			else
			{
				_gestureState = EHUDGestureState.EHGS_IDLE;
				SendEvent(EMTBEventType.END_TRICK_EVENT);
			}
			_performingTrickPointIndexes.Clear();
		}

		/// <summary>
		/// Called for advance-mode gestures that match no pattern. While spare attempts remain,
		/// RestoreHUD rebuilds the display; otherwise the session fails with a red bar.
		/// </summary>
		private void OnPlayTrickFail()
		{
			if(_trickFailedAllowed>0)
			{
				_trickFailedAllowed--;
				RestoreHUD();
			}
			else
			{
				SendEvent(EMTBEventType.TRICK_EVENT_FAILED);

				_gestureState = EHUDGestureState.EHGS_PLAY_FAILED_HUD_ANIMATION;
				_foregroundProgressBarSprite.color = new Color(0.8f, 0.0f, 0.0f);

				PlayFailAnimation();
			}
		}

		private void RestoreHUD()
		{
			PrivateHideHud();
			PrivateShowHUD(_currentPattern, _currentDuration);
		}
		
		/// <summary>
		/// Runs once; later calls are ignored. Rows of areaID run along dimension 0 and columns
		/// along dimension 1. Awake must have run first, since PrivateHideHud clears
		/// _successTricks.
		/// </summary>
		public void Initialize(int[,] areaID, Vector3 stepBetweenArea, List<GesturePattern> patterns, IRealTimeData realTimeData, IGameInformation gameInfo)
		{
			if(!_isInitialize)
			{
				_isInitialize = true;
				_delayBeforeHideHud = 0;
				_player = Factory.GameSceneFactory.GetPlayer();
				_gesturePoints = new GesturePoint[areaID.Length];
				_patterns = patterns;
				_cachTransform = transform;
				
				Vector3 pointLocalScale = m_prefabGesturePoint.transform.localScale;
				int pointCountPerRow = areaID.GetLength(1);
				int pointCountPerStep = areaID.GetLength(0);
				float gap = 80f;

				// Centres the columns on x and places the top row above the centre. With a 3x3
				// grid and step (193,174), the columns sit at -193, 0 and 193. The top row is at y
				// = 0.4*(348+80) = 171.2, so the rows sit at 171.2, -2.8 and -176.8.
				Vector3 initialPosition = new Vector3(-0.5f*stepBetweenArea.x*(pointCountPerRow-1),
				                    				  0.4f*(stepBetweenArea.y*(pointCountPerStep-1) + gap),
				                   					  0.0f);

				for(int i=0; i<_gesturePoints.Length; i++)
				{
					Vector3 localPosition = new Vector3(stepBetweenArea.x * (i%pointCountPerRow),
					                                    -stepBetweenArea.y * (i/pointCountPerRow),
					                                    0.0f);
					localPosition += initialPosition;
					_gesturePoints[i] = GameObject.Instantiate(m_prefabGesturePoint) as GesturePoint;
					// Point i sits at row i/columns and column i%columns, and takes the ID stored
					// there.
					_gesturePoints[i].m_ID = areaID[i/pointCountPerRow,i%pointCountPerRow];
					_gesturePoints[i].m_cachTransform.parent = _cachTransform;
					_gesturePoints[i].m_cachTransform.localScale = pointLocalScale;
					_gesturePoints[i].m_cachTransform.localPosition = localPosition;
					_gesturePoints[i].m_gestureHUD = this;
				}

				// Places the bar one gap below the bottom row: 171.2 - 348 - 80 = -256.8 in the
				// example above.
				Vector3 progressBarLocalPosition = new Vector3(0,
				                      						   initialPosition.y - (pointCountPerStep-1) * stepBetweenArea.y - gap,
				                      						   0);
				m_progressBar.transform.localPosition = progressBarLocalPosition;

				// Only the main line gets the animated trail prefab; the fail and success lines
				// pass null.
				_gestureGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, 
				                                         m_prefabGuideLine, m_prefabAnimateGuideLine, _gesturePoints);
				_gestureFailedGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, 
				                                               m_prefabFailedGuideLine, null, _gesturePoints);
				_gestureSuccessGuideLine = new GestureGuideLine(_cachTransform, gameObject.layer, m_worldUnitPerPixelUnit, 
				                                                m_prefabSuccessGuideLine, null, _gesturePoints);
				
				PrivateHideHud();
				m_showUI = false;
				_irealTimeData = realTimeData;
				_gameInfo = gameInfo;
				_gestureState = EHUDGestureState.EHGS_IDLE;
				foreach(Transform child in m_progressBar.transform)
				{
					if(child.name == "Foreground")
					{
						_foregroundProgressBarSprite = child.gameObject.GetComponent(typeof(UISprite)) as UISprite;
					}
				}

				_scoreMultiply = 1.0f;
				_trickFailedAllowed = 0;
				_maxDuration = _gameInfo.m_trickDurationMax;
			}
		}


		#region MONO_BEHAVIOR

		private void Awake()
		{
			_successTricks = new List<ETrick>();
			_isInitialize = false;
		}

		private void Start () 
		{
			InitializeEventClient();
			OtherSetting otherSetting = Factory.ApplicationFactory.GetOtherSetting();
			// The mode is read once here, so it stays fixed for the HUD's life.
			_advanceMode = otherSetting.m_advanceTrickMode;
		}

		/// <summary>
		/// Returns the first unlocked pattern whose IDs equal the touched indexes in length and
		/// order, or null. This relies on each point's ID equalling its index.
		/// </summary>
		private GesturePattern FindTrickWithPattern(List<int> indexList)
		{
			GesturePattern result = null;
			for(int i=0; i<_patterns.Count; i++)
			{
				bool match = false;
				GesturePattern pattern = _patterns[i];
				if(!pattern.isLocked() && pattern.m_patterns.Length == indexList.Count)
				{
					match = true;
					for(int j=0; j<indexList.Count; j++)
					{
						if(pattern.m_patterns[j] != indexList[j]) 
						{
							match = false;
							break;
						}
					}
				}
				if(match)
				{
					result = pattern;
					break;
				}
			}

			return result;
		}

		private void Update()
		{
			// _gameInfo is unset before Initialize, and pause freezes every timer below.
			if(!_isInitialize || _gameInfo.m_gameManagerState == GameManager.EState.PAUSE) return;

			// Lifting the finger ends a drag. Advance mode judges the whole path now. Normal mode
			// succeeds the moment the last point is hit, so any release that reaches here counts
			// as a failure.
			if(_gestureState== EHUDGestureState.EHGS_DURING_DRAG && !IS_TOUCH)
			{
				if(_advanceMode)
				{
					GesturePattern resultPattern = FindTrickWithPattern(_performingTrickPointIndexes);
					if(resultPattern != null)
					{
						for(int i=0; i<_gesturePoints.Length; i++)
						{
							if(!_performingTrickPointIndexes.Contains(i))
							{
								_gesturePoints[i].gameObject.SetActive(false);
							}
						}
						OnPlayTrickSuccess(resultPattern.m_trick);
					}
					else
					{
						OnPlayTrickFail();
					}
				}
				else
				{
					PlayFailAnimation();
					_gestureState = EHUDGestureState.EHGS_PLAY_FAILED_HUD_ANIMATION;
				}
			}
			else if(_gestureState == EHUDGestureState.EHGS_PLAY_FAILED_HUD_ANIMATION)
			{
				_animationDuration -= _irealTimeData.m_realTimeDelta;
				if(_animationDuration <= 0.0f)
				{
					// A failed session hands over no remaining time.
					_currentDuration = 0;
					EndInputSession();
				}
			}
			else if(_gestureState == EHUDGestureState.EHGS_PLAY_SUCCESS_HUD_ANIMATION)
			{
				_animationDuration -= _irealTimeData.m_realTimeDelta;
				if(_animationDuration <= 0.0f)
				{
					// A session opened by ShowHUD(trick) alone (the tutorial's trick) has no picked
					// patterns for a combo, so its one trick ends it.
					if(_successTricks.Count < _gameInfo.m_trickComboMax && (_advanceMode || _pickPattern != null))
					{
						PrepareHUDForNextTrickPlay();
					}
					else
					{
						EndInputSession();
					}
				}
			}
			else if(m_showUI && _currentDuration > 0.0f)
			{
				_gestureGuideLine.Update(_irealTimeData.m_realTimeDelta);
				_gestureFailedGuideLine.Update(_irealTimeData.m_realTimeDelta);
				_gestureSuccessGuideLine.Update(_irealTimeData.m_realTimeDelta);

				_currentDuration -= _irealTimeData.m_realTimeDelta;
				float sliderValue = 1.0f - (_currentDuration/_maxDuration);
			
				m_progressBar.sliderValue = Mathf.Clamp01(sliderValue);

				if(_currentDuration <= 0.0f)
				{
					EndInputSession();
				}
			}
			else if(_delayBeforeHideHud > 0)
			{ 
				// Subtracting 0.1 from the 0.1 set on hide makes this fire the first time this
				// branch runs.
				_delayBeforeHideHud -= 0.1f;
				if(_delayBeforeHideHud <= 0)
				{
					PrivateHideHud();
				}
			}
		}

		#endregion
	}
}
