/*
 * Rotates the human or bike preview model while a rotate button is held and moves the rotate
 * buttons when the model category changes. Press handlers set a shared direction state, and Update
 * turns whichever transform matches the model HUD's current category by speed times frame time.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuRotationHUD : MonoBehaviour
    {
        [SerializeField]
        private NewMainMenuModelHUD _newMainMenuModelHUD;
        [SerializeField]
        private float _humanHUDOffset;
        [SerializeField]
        private float _bikeHUDOffset;

        [SerializeField]
        private ButtonCallBack _rotateClockwise;
        [SerializeField]
        private ButtonCallBack _rotateCounterClockwise;
        [SerializeField]
        private float _rotateSpeed;

        [SerializeField]
        private Transform _humanTransform;
        [SerializeField]
        private Transform _bikeTransform;
        [SerializeField]
        private Transform[] _rotateHUDTransforms;

        private enum ERotate
        {
            NONE,
            CLOCKWISE,
            COUNTERCLOCKWISE
        }

        private ERotate _rotateDirection;
        // Use this for initialization
        void Start()
        {
            _newMainMenuModelHUD.me_onModelCategoryChanged += OnModelChanged;

            _rotateClockwise.m_OnPress += OnRotateClockwisePress;
            _rotateCounterClockwise.m_OnPress += OnRotateCounterClockwisePress;
        }

        /// <summary>
        /// Keeps each HUD transform's side of centre and sets its distance to the category's
        /// offset; e.g. x = -3 with a bike offset of 5 becomes -5. Mathf.Sign gives 1 for 0, so x =
        /// 0 moves to +offset. An offset of 0 leaves positions unchanged.
        /// </summary>
        private void OnModelChanged(Customization.EModelCategory modelCategory)
        {
            float offset = 0;
            if (modelCategory == Customization.EModelCategory.BIKE)
                offset = Mathf.Abs(_bikeHUDOffset);
            else if (modelCategory == Customization.EModelCategory.HUMANOID)
                offset = Mathf.Abs(_humanHUDOffset);

            
            if (offset != 0)
            {
                for (int i = 0; i < _rotateHUDTransforms.Length; ++i)
                {
                    Transform targetHUD = _rotateHUDTransforms[i];
                    Vector3 targetPos = targetHUD.localPosition;
                    targetPos.x = Mathf.Sign(targetPos.x) * offset;
                    targetHUD.localPosition = targetPos;
                }
            }
        }

        /// <summary>
        /// A release clears the direction only if it is still counterclockwise, so releasing this
        /// button after the other took over does not stop that rotation.
        /// </summary>
        private void OnRotateCounterClockwisePress(bool isPress)
        {
            if(isPress && _rotateDirection != ERotate.COUNTERCLOCKWISE)
            {
                _rotateDirection = ERotate.COUNTERCLOCKWISE;
            }
            else if(!isPress && _rotateDirection == ERotate.COUNTERCLOCKWISE)
            {
                _rotateDirection = ERotate.NONE;
            }
        }

        /// <summary>
        /// Same rule as the counterclockwise handler: pressing takes over the direction, and
        /// releasing clears it only if it is still clockwise.
        /// </summary>
        private void OnRotateClockwisePress(bool isPress)
        {
            if (isPress && _rotateDirection != ERotate.CLOCKWISE)
            {
                _rotateDirection = ERotate.CLOCKWISE;
            }
            else if (!isPress && _rotateDirection == ERotate.CLOCKWISE)
            {
                _rotateDirection = ERotate.NONE;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(_rotateDirection != ERotate.NONE)
            {
                // Degrees per frame; e.g. a speed of 90 at 0.02 s per frame turns 1.8 degrees
                // about the local Y axis, negated for counterclockwise.
                float angle = _rotateSpeed * Time.deltaTime;
                if (_rotateDirection == ERotate.COUNTERCLOCKWISE)
                    angle *= -1;

                if (_newMainMenuModelHUD.m_modelCategory == Customization.EModelCategory.HUMANOID)
                    _humanTransform.Rotate(0, angle, 0);
                else if (_newMainMenuModelHUD.m_modelCategory == Customization.EModelCategory.BIKE)
                    _bikeTransform.Rotate(0, angle, 0);
            }
        }
    }
}
