/*
 * Drives a computer-controlled rival bike along the road spline and keeps a 2D profile picture
 * hovering over it on screen. The setters store outside references, and OnStartPlay starts the
 * bike in spline-following mode. OnLoseToPlayer slows the bike and moves it from EAS_MOVING into
 * EAS_LOST or EAS_REMOVE. Each Update places and scales the picture using both cameras, then
 * deactivates the object once its state calls for removal.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.Events;
using Fenrivel.Customization;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.BikePlayer
{
    using Camera = UnityEngine.Camera;
    public class AutoPlayer : BasePlayer
    {
        private PlayerFastForwardRenderer _fastForwardRenderer;

        [SerializeField] private FriendCustomizationSerialization _friendCustomizationSerialization;

        private Transform _pictureTransform;
        private Camera _nguiCamera;
        private Camera _3dGameCamera;
        /// <summary>
        /// Distance subtracted in OnLoseToPlayer when working out the slowed speed; a larger value
        /// slows the bike more.
        /// </summary>
        private float MAX_DISTANCE = 10.0f;


        enum EAutoState
        {
            EAS_MOVING,
            EAS_LOST,
            EAS_REMOVE
        };

        /// <summary>
        /// Only EAS_MOVING accepts OnLoseToPlayer; Update deactivates the object in the other two
        /// states.
        /// </summary>
        private EAutoState _autoState = EAutoState.EAS_MOVING;

        /// <summary>
        /// Read in Update while EAS_LOST, so it must be set through SetSplineInfoFromRealPlayer
        /// before OnLoseToPlayer(false) is called.
        /// </summary>
        IPlayerSplineInfo _playerSplineInfo;
        IGameInformation _gameInformation;

        protected override void Start()
        {
            base.Start();
            _fastForwardRenderer = gameObject.GetComponent<PlayerFastForwardRenderer>();
            if (_fastForwardRenderer != null)
            {
                _fastForwardRenderer.TurnOn();
            }

        }

        /// <summary>
        /// Finds the picture and both cameras by tag on first use and caches them. The search
        /// repeats on every call while no AutoPlayerPic object exists, and the cameras are only
        /// looked up in that pass.
        /// </summary>
        Transform GetPictureTransform()
        {
            if (_pictureTransform == null)
            {
                GameObject pictureRootObj = GameObject.FindGameObjectWithTag("AutoPlayerPic");
                if (pictureRootObj != null)
                {
                    _pictureTransform = pictureRootObj.transform;
                    // The camera rendering the picture's layer, used in Update to turn screen
                    // points back into UI world positions.
                    _nguiCamera = NGUITools.FindCameraForLayer(pictureRootObj.layer);
                }
                GameObject playerCameraObj = GameObject.FindGameObjectWithTag("PlayerMainCamera");
                if (playerCameraObj != null)
                {
                    _3dGameCamera = playerCameraObj.GetComponent<Camera>();
                }
            }
            return _pictureTransform;
        }

        public override bool m_isMoving
        {
            get
            {
                return base.m_isMoving;
            }
        }

        public override bool m_isAuthPlayer
        {
            get
            {
                return false;
            }
        }

        public void SetGameInfomation(IGameInformation gameInfo)
        {
            _gameInformation = gameInfo;
        }

        public void SetSplineInfoFromRealPlayer(IPlayerSplineInfo playerSplineInfo)
        {
            _playerSplineInfo = playerSplineInfo;
        }

        public override void StartOnRoad(RoadSpline roadSpline, float splineSpeed, float startOffset=0)
        {
            base.StartOnRoad(roadSpline, splineSpeed, startOffset);
        }

        protected override void Awake()
        {
            base.Awake();
            _autoState = EAutoState.EAS_MOVING;
            // Wheel radius is half the height of the front wheel's rendered bounds, so
            // m_FrontWheel must carry a Renderer.
            m_wheelRadius = m_FrontWheel.GetComponent<Renderer>().bounds.extents.y;
        }

        public override void StartRunning()
        {
            base.StartRunning();
            _autoState = EAutoState.EAS_MOVING;
            _bikeController.EnableSplineFollowingMode(true);
            // Resets to full speed, undoing any slowdown left by OnLoseToPlayer.
            _bikeController.m_RoadSpeedRatio = 1.0f;
            if (_fastForwardRenderer != null)
            {
                _fastForwardRenderer.TurnOn();
            }
        }


        /// <summary>
        /// Does nothing without a customization serializer; otherwise it relies on the tagged
        /// picture object existing and sets the texture only if it has an AutoPlayerPicture.
        /// </summary>
        public void SetPlayerUserID(string userID, Texture playerPicture)
        {
            if (_friendCustomizationSerialization != null)
            {
                _friendCustomizationSerialization.SetPlayerUserID(userID);
                Transform pictureTransform = GetPictureTransform();
                AutoPlayerPicture autoPlayerPicture = pictureTransform.gameObject.GetComponent<AutoPlayerPicture>();
                if (autoPlayerPicture != null)
                {
                    autoPlayerPicture.SetProfileTexture(playerPicture);
                }
            }
        }

        //	Call this function when process of competition is starting
        public void OnStartPlay()
        {
            StartRunning();
        }

        // This function is called after player lose to auth player
        public void OnLoseToPlayer(bool immediately)
        {
            // Only the first loss counts; later calls leave state and speed alone.
            if (_autoState == EAutoState.EAS_MOVING)
            {
                _autoState = immediately == true ? EAutoState.EAS_REMOVE : EAutoState.EAS_LOST;
                // Target speed is (2 × road speed − MAX_DISTANCE) / 2, floored at zero and stored
                // as a ratio of road speed. Road speed 20 gives 15, a ratio of 0.75; road speed 4
                // gives −1, floored to 0, which stops the bike.
                float value = (_bikeController.m_RoadSpeed * 2.0f - MAX_DISTANCE) / 2.0f;
                value = Mathf.Max(0.0f, value);
                _bikeController.m_RoadSpeedRatio = value / _bikeController.m_RoadSpeed;
            }
        }

        void OnEnable()
        {
            Transform pictureTransform = GetPictureTransform();
            if (pictureTransform != null)
            {
                pictureTransform.gameObject.SetActive(true);
            }
        }

        void OnDisable()
        {
            Transform pictureTransform = GetPictureTransform();
            if (pictureTransform != null)
            {
                pictureTransform.gameObject.SetActive(false);
            }
        }

        protected override void Update()
        {
            base.Update();
            Transform pictureTransform = GetPictureTransform();
            if (_3dGameCamera != null && _nguiCamera != null && pictureTransform != null)
            {
                //	Update the size of auto-player picture
                float distanceFromCamera = (transform.position - _3dGameCamera.transform.position).magnitude;
                // Scale falls with distance and is clamped to 0.3–1: 10 units gives 0.5, 2 units
                // gives 2.5 clamped to 1, 20 units gives 0.25 raised to 0.3.
                float profileScale = 5.0f / distanceFromCamera;
                profileScale = Mathf.Clamp(profileScale, 0.3f, 1.0f);
                // A point 2.5 units above the bike goes to screen space through the game camera
                // and back through the UI camera, so the picture sits over the bike on screen.
                Vector2 screenPos = _3dGameCamera.WorldToScreenPoint(transform.position + new Vector3(0, 2.5f, 0));
                Vector3 worldPos = _nguiCamera.ScreenToWorldPoint(screenPos);
                pictureTransform.position = worldPos;
                pictureTransform.localScale = new Vector3(profileScale, profileScale, 1);

            }

            if (_autoState == EAutoState.EAS_LOST)
            {
                // The bike stays until the human player's spline node index moves past its own, so
                // it vanishes only after being overtaken.
                if (_playerSplineInfo.m_nodeIdx > _bikeController.m_currentStartIndexOnSpline)
                {
                    //	Remove this player after he passed the bike player
                    gameObject.SetActive(false);
                }
            }
            else if (_autoState == EAutoState.EAS_REMOVE)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
