/*
 * Turns a touch on the left half of the screen into a left, right or none steering direction,
 * measured against a dead zone around an inner widget. Each frame Update first refreshes the
 * tracked touch: it keeps the same finger while that finger stays on the left half, or takes any
 * left-half touch when none is held. It then compares the touch's horizontal offset from the
 * widget centre with screen bounds measured once in Start. Setting m_moveDirection slides the
 * inner widget toward the matching arrow, and a held touch tints it; EnableInput gates the
 * direction and Reset clears the state.
 */
using System.Collections;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    using Camera = UnityEngine.Camera;
    public class ThumbstickHUD : MonoBehaviour
    {
        /// <summary>
        /// Keeps only the position and finger id of a touch; the z of the Vector3 argument is
        /// dropped.
        /// </summary>
        private struct MouseOrTouch
        {
            public Vector2 m_pos;
            public int m_id;

            public MouseOrTouch(Vector3 position, int id)
            {
                m_pos = position;
                m_id = id;
            }
        }

        [SerializeField]
        private Color _pressedColor;
        [SerializeField]
        private Color _normalColor;
        [SerializeField]
        private UIWidget _innerCenterWidget;
        [SerializeField]
        private Transform _rightArrowTrans;
        [SerializeField]
        private Transform _leftArrowTrans;
        [SerializeField]
        private TweenColor _innerTweenColor;
        [SerializeField]
        private TweenPosition _innerTweenPosition;

        /// <summary>
        /// Scales the widget's bounds to set the dead-zone width; 0.5 halves it around the same
        /// centre.
        /// </summary>
        [SerializeField]
        private float _activeInnerBoundPercent = 1.0f;

        private bool _enableInput;
        /// <summary>
        /// Null while no finger is tracked; otherwise the finger followed until it lifts or crosses
        /// to the right half.
        /// </summary>
        private MouseOrTouch? _thumbTouch;
        private Vector2 _innerPoint;
        /// <summary>
        /// Horizontal screen offsets of the dead-zone edges from _innerPoint, normally negative for
        /// the left edge and positive for the right.
        /// </summary>
        private float _innerLeftBound;
        private float _innerRightBound;
        private bool _findTouchAfterReset;
        private BikePlayer.EOffSetX _moveDirection;

        // ------------------ PUBLIC ----------------

        public BikePlayer.EOffSetX m_moveDirection
        {
            get
            {
                return _moveDirection;
            }
            // Each assignment runs the position tween before storing the value; Reset writes the
            // field directly to skip the tween.
            private set
            {
                TweenInnerPosition(value);
                _moveDirection = value;
            }
        }

        public Transform m_rightArrowTrans
        {
            get
            {
                return _rightArrowTrans;
            }
        }

        public Transform m_leftArrowTrans
        {
            get
            {
                return _leftArrowTrans;
            }
        }

        /// <summary>
        /// Disabling hides every UISprite under the object and freezes the direction at its last
        /// value, while touch tracking and tinting go on.
        /// </summary>
        public void EnableInput(bool enable)
        {
            _enableInput = enable;

            Object[] uisprites = gameObject.GetComponentsInChildren(typeof(UISprite));
            for (int i = 0; i < uisprites.Length; ++i)
            {
                UISprite tex = uisprites[i] as UISprite;
                tex.enabled = enable;
            }
        }

        // --------------------- IMPLEMENTATION ----------------------

        private MouseOrTouch? FindTouchId(int id)
        {
            // Drops the finger if it has lifted or moved onto the right half; the next frame's
            // search then takes any left-half touch.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch t = Input.GetTouch(i);
                if (t.fingerId == id)
                {
                    if (t.position.x < Screen.width * 0.5f)
                    {
                        return new MouseOrTouch(t.position, t.fingerId);
                    }
                }
            }

            return null;
        }

        private MouseOrTouch? FindNewTouch()
        {
            // Takes the first touch in Input order that lies left of the screen's middle, whatever
            // its finger id.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch t = Input.GetTouch(i);
                if (t.position.x < Screen.width * 0.5f)
                {
                    return new MouseOrTouch(t.position, t.fingerId);
                }
            }

            return null;
        }

        /// <summary>
        /// Called every frame with whether a touch is held.
        /// </summary>
        private void OnHover(bool isOver)
        {
            if (isOver)
            {
                TweenInnerColor(0.5f, _pressedColor);
            }
            else
            {
                TweenInnerColor(0.5f, _normalColor);
            }
        }

        void Awake()
        {
            _thumbTouch = null;
            _enableInput = true;
        }

        /// <summary>
        /// Waits a frame and then for its end, so the widget's position and bounds are read after
        /// the first layout; until then the bounds fields are zero.
        /// </summary>
        IEnumerator Start()
        {
            yield return null;
            yield return new WaitForEndOfFrame();
            CalculateScreenInnerBound(out _innerPoint, out _innerLeftBound, out _innerRightBound);

            m_moveDirection = BikePlayer.EOffSetX.NONE;
        }

        private void CalculateScreenInnerBound(out Vector2 innerPoint, out float innerLeftBound, out float innerRightBound)
        {
            Vector3 innerWorldPoint;
            Vector3 innerLeftWorldPoint;
            Vector3 innerRightWorldPoint;
            CalculateWorldInnerBound(out innerWorldPoint, out innerLeftWorldPoint, out innerRightWorldPoint);

            Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
            innerPoint = cam.WorldToScreenPoint(innerWorldPoint);
            // Only x is kept, as offsets from the centre: with the centre at x 200 and edges at
            // 150 and 250, the bounds are -50 and +50.
            innerLeftBound = cam.WorldToScreenPoint(innerLeftWorldPoint).x - innerPoint.x;
            innerRightBound = cam.WorldToScreenPoint(innerRightWorldPoint).x - innerPoint.x;
        }

        private void CalculateWorldInnerBound(out Vector3 innerPoint, out Vector3 innerLeftPoint, out Vector3 innerRightPoint)
        {
            Transform tran = _innerCenterWidget.cachedTransform;
            innerPoint = tran.position;

            Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(tran);
            // Setting size on a Bounds keeps its center, so the dead zone shrinks or grows evenly
            // on both sides.
            bound.size = _activeInnerBoundPercent * bound.size;

            innerLeftPoint = bound.min;
            // The edge points take the centre's y, so they lie on a horizontal line through it.
            innerLeftPoint.y = innerPoint.y;
            innerRightPoint = bound.max;
            innerRightPoint.y = innerPoint.y;
        }

        private void OnDrawGizmosSelected()
        {
            if (_innerCenterWidget != null)
            {
                Vector3 innerPoint;
                Vector3 innerLeftPoint;
                Vector3 innerRightPoint;
                CalculateWorldInnerBound(out innerPoint, out innerLeftPoint, out innerRightPoint);
                Gizmos.color = Color.green;

                // Draws short vertical ticks at the two dead-zone edges in the editor while the
                // object is selected.
                Gizmos.DrawLine(innerLeftPoint + new Vector3(0, -3, 0), innerLeftPoint + new Vector3(0, 3, 0));
                Gizmos.DrawLine(innerRightPoint + new Vector3(0, -3, 0), innerRightPoint + new Vector3(0, 3, 0));

                Gizmos.color = Color.white;
            }
        }

        private void TweenInnerColor(float duration, Color color)
        {
            // Starting from the current colour means a restart every frame carries on from the
            // current tint instead of jumping back.
            _innerTweenColor.from = _innerTweenColor.color;
            _innerTweenColor.to = color;
            _innerTweenColor.duration = duration;
            _innerTweenColor.Reset();
            _innerTweenColor.Play(true);
        }

        private void TweenInnerPosition(float duration, Vector3 target)
        {
            // The tween restarts only when the target changes, so holding one direction over many
            // frames does not restart it.
            if (_innerTweenPosition.to != target)
            {
                _innerTweenPosition.from = _innerTweenPosition.position;
                _innerTweenPosition.to = target;
                _innerTweenPosition.duration = duration;
                _innerTweenPosition.Reset();
                _innerTweenPosition.Play(true);
            }
        }

        private void TweenInnerPosition(BikePlayer.EOffSetX direction)
        {
            if (direction == BikePlayer.EOffSetX.NONE)
            {
                // NONE returns the inner widget to its local origin; LEFT and RIGHT move it onto
                // the arrow positions.
                TweenInnerPosition(0.25f, Vector3.zero);
            }
            else if (direction == BikePlayer.EOffSetX.LEFT)
            {
                TweenInnerPosition(0.25f, _leftArrowTrans.localPosition);
            }
            else if (direction == BikePlayer.EOffSetX.RIGHT)
            {
                TweenInnerPosition(0.25f, _rightArrowTrans.localPosition);
            }
        }

        /// <summary>
        /// Snaps the visuals back, stops both tweens and forgets the touch and the direction
        /// without animating.
        /// </summary>
        public void Reset()
        {
            _innerTweenColor.color = _normalColor;
            _innerTweenPosition.position = Vector3.zero;
            _innerTweenColor.enabled = false;
            _innerTweenPosition.enabled = false;
            _moveDirection = BikePlayer.EOffSetX.NONE;
            _thumbTouch = null;
        }

        private void UpdateTouch(ref MouseOrTouch? touch)
        {
            if (touch == null)
            {
                touch = FindNewTouch();
            }
            else
            {
                touch = FindTouchId(touch.Value.m_id);
            }

            OnHover(touch != null);
        }

        private void UpdateDirection(MouseOrTouch? touch)
        {
            if (!_enableInput)
            {
                return;
            }

            if (touch != null)
            {
                // With bounds -50 and +50 and the centre at 200, a touch at x 270 gives offset 70,
                // so RIGHT; x 180 gives -20, inside the dead zone, so NONE; x 120 gives -80, so
                // LEFT.
                Vector2 touchOffsetToCenter = touch.Value.m_pos - _innerPoint;
                if (touchOffsetToCenter.x > _innerRightBound)
                {
                    m_moveDirection = BikePlayer.EOffSetX.RIGHT;
                }
                else if (touchOffsetToCenter.x < _innerLeftBound)
                {
                    m_moveDirection = BikePlayer.EOffSetX.LEFT;
                }
                else
                {
                    m_moveDirection = BikePlayer.EOffSetX.NONE;
                }
            }
            else
            {
                m_moveDirection = BikePlayer.EOffSetX.NONE;
            }
        }

        /// <summary>
        /// The touch is refreshed before the direction, so the direction uses this frame's
        /// position.
        /// </summary>
        private void Update()
        {
            UpdateTouch(ref _thumbTouch);
            UpdateDirection(_thumbTouch);
        }
    }
}
