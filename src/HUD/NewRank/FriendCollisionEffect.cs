/*
 * Makes a friend's rank marker fly off the screen once a collision is triggered.
 * TriggerCollisionEffect sets the starting velocity and spin direction only on the first call.
 * From then on Update moves the object under gravity, spins it, and destroys it once its local
 * position leaves the bounds computed in Start.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewRank
{
    public class FriendCollisionEffect : MonoBehaviour
    {
        /// <summary>
        /// The value is the sign multiplied into the z-rotation in Update.
        /// </summary>
        private enum ERotateDirection
        {
            LEFT = 1,
            RIGHT = -1,
        }

        [SerializeField]
        private float _rotationSpeed = 20f;

        [SerializeField]
        private float _gravity = -9.8f;

        [SerializeField]
        private float _bounceFactor = 1f;

        private ERotateDirection _rotationDirection;
        /// <summary>
        /// One-shot latch. Once set, later triggers are ignored, and callers read it through
        /// m_alreadyTrigger.
        /// </summary>
        private bool _alreadyTrigger;

        Vector3 _bounceSpeed;

        Vector2 _nguiScreenSize;
        Transform _cachTransform;

        public bool m_alreadyTrigger { get { return _alreadyTrigger; } }

        /// <summary>
        /// Keeps the inspector values usable: rotation speed positive, gravity pointing down.
        /// </summary>
        private void OnValidate()
        {
            _rotationSpeed = Mathf.Abs(_rotationSpeed);
            _gravity = -Mathf.Abs(_gravity);
        }

        void Awake()
        {
            _alreadyTrigger = false;
            _cachTransform = transform;
        }

        void Start()
        {
            UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
            // Converts the screen to NGUI units at the root's active height. For example,
            // 1920x1080 with activeHeight 720 gives 1280x720.
            _nguiScreenSize = new Vector2(((float)Screen.width / (float)Screen.height) * uiRoot.activeHeight, uiRoot.activeHeight);
        }

        public void TriggerCollisionEffect(Vector3 bounceSpeed)
        {
            if (!_alreadyTrigger)
            {
                _alreadyTrigger = true;
                // A push to the right (x >= 0) picks RIGHT (-1), a negative z-spin. A push to the
                // left spins the other way.
                if (bounceSpeed.x >= 0f)
                {
                    _rotationDirection = ERotateDirection.RIGHT;
                }
                else
                {
                    _rotationDirection = ERotateDirection.LEFT;
                }
                // Ensures an upward start of at least 10 before scaling. For example, (5, 3, 0)
                // becomes (5, 10, 0) * _bounceFactor.
                if (bounceSpeed.y < 10f)
                {
                    bounceSpeed.y = 10f;
                }
                _bounceSpeed = bounceSpeed * _bounceFactor;
            }
        }


        private bool ApproximateCheckIfOutOfCamera()
        {
            Vector3 curPos = _cachTransform.localPosition;
            // Uses the full NGUI width and height as the limit on each side of the local origin.
            return curPos.x > _nguiScreenSize.x || curPos.x < -_nguiScreenSize.x || curPos.y > _nguiScreenSize.y || curPos.y < -_nguiScreenSize.y;
        }

        // Update is called once per frame
        void Update()
        {
            if (_alreadyTrigger)
            {
                // Adds half the gravity step before moving and half after, so velocity changes by
                // gravity * deltaTime per frame. With -9.8 and a deltaTime of 0.1, y velocity
                // falls by 0.98.
                Vector3 force = new Vector3(0, _gravity * 0.5f * Time.deltaTime, 0);
                Vector3 newBounceSpeed = _bounceSpeed + force;
                _cachTransform.localPosition += newBounceSpeed * Time.deltaTime;
                _bounceSpeed = newBounceSpeed + force;

                _cachTransform.Rotate(new Vector3(0, 0, _rotationSpeed * (int)_rotationDirection * Time.deltaTime), Space.Self);

                if (ApproximateCheckIfOutOfCamera())
                {
                    // Disables the component before destroying, so no further Update runs on it.
                    enabled = false;
                    Destroy(gameObject);
                }
            }
        }

    }

}
