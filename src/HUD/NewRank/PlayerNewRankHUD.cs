/*
 * One rank badge: a profile picture, a rank label and a rigidbody that
 * RankDropDownExplosionManager pushes. Awake caches the transform and child widgets and builds a
 * screen-sized box, and Start measures the widget size once. Update then destroys the badge once
 * its enlarged box stops overlapping the screen box. A badge with a PlayerRankExplosionDrop on the
 * same object can play the drop animation.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewRank
{
    public class PlayerNewRankHUD : MonoBehaviour 
    {
        [SerializeField]
        private UITexture _profilePicture;

        [SerializeField]
        private UILabel _rankLabel;

        [SerializeField]
        private Rigidbody _rigidBody;
        private Transform _cachTransform;

        [SerializeField]
        private PlayerRankExplosionDrop _explosionDrop;

        private UIWidget[] _childWidgets;
      
        [SerializeField]
        private bool _destroyWhenOutsideScreen = true;
        private Bounds _screenWorldBound;
        private Vector3 _widgetSize;
        

        public Texture2D m_profilePicture
        {
            get
            {
                return _profilePicture.mainTexture as Texture2D;
            }
            set
            {
                _profilePicture.mainTexture = value;
            }
        }

        public int m_rank
        {
            get
            {
                int rank;
                // The rank is read back by parsing the label text, so unparsable text yields 0.
                int.TryParse(_rankLabel.text, out rank);

                return rank;
            }
            set
            {
                _rankLabel.text = value.ToString();
            }
        }

        public Rigidbody m_rigidBody
        {
            get
            {
                return _rigidBody;
            }
        }

        public Transform m_cachTransform
        {
            get
            {
                return _cachTransform;
            }
        }

        public PlayerRankExplosionDrop m_explosionDrop
        {
            get
            {
                return _explosionDrop;
            }
        }

        public bool m_canThisRankExplode
        {
            get
            {
                return _explosionDrop != null;
            }
        }

        public int m_childWidgetCount
        {
            get
            {
                return _childWidgets.Length;
            }
        }


        void OnValidate()
        {
            // In the editor, a drop component from another object is cleared, so
            // m_canThisRankExplode only reports a drop on this object.
            if(_explosionDrop != null && _explosionDrop.gameObject != gameObject)
            {
                _explosionDrop = null;
            }
        }

        void Awake()
        {
            _cachTransform = transform;
            // A box centred on the world origin, 2 units tall, 2 × aspect wide and with no depth.
            // A 1920×1080 screen gives 3.56 by 2.
            _screenWorldBound = new Bounds(Vector3.zero,
                                    new Vector3((2 * ((float)Screen.width / (float)Screen.height)), 2, 0)
                                );
            Component[] cs = GetComponentsInChildren(typeof(UIWidget));
            _childWidgets = new UIWidget[cs.Length];
            for(int i = 0; i < _childWidgets.Length; i++)
            {
                _childWidgets[i] = cs[i] as UIWidget;
            }
        }

        void Start()
        {
            Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(_cachTransform);
            _widgetSize = b.size;
        }

        void Update()
        {
            if(!_destroyWhenOutsideScreen)
            {
                return;
            }
            // The badge box grows by width plus height on x and y, and by 100 on z so depth never
            // decides the test. A 1×0.5 badge is tested as 2.5×2, so only a badge well clear of
            // the screen is destroyed.
            float maxOffsetWidth = (_widgetSize.x + _widgetSize.y);
            Bounds tmpBound = new Bounds(_cachTransform.position, _widgetSize + new Vector3(maxOffsetWidth, maxOffsetWidth, 100.0f));
            if(!_screenWorldBound.Intersects(tmpBound))
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Adds the same offset to every child widget's depth, which keeps their relative order
        /// while moving the whole badge forward or back.
        /// </summary>
        public void OffsetDepth(int depth)
        {
            for(int i = 0; i < _childWidgets.Length; i++)
            {
                _childWidgets[i].depth += depth;
            }
        }

    }
}
