/*
 * Moves one elephant at a constant horizontal velocity along m_moveDirection and screams once when
 * the player comes near. It removes itself after passing the player, after hitting the player, or
 * on game reset. Awake runs inside Instantiate, caches components and ties scream volume and mute
 * to the audio settings. The spawner sets m_speed, m_moveDirection and m_size after Instantiate,
 * so they are in place when Start snaps the elephant to the ground, pushes it off and finds the
 * "Player" object. FixedUpdate then holds velocity and pitch every physics step.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using System;
using Fenrivel.Level;
using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Events;

namespace Fenrivel
{
    public class ElephentBehaviour : EventMonoBehavior
    {
        private Collider _cachCollider;
        private Transform _cachTransform;
        private Rigidbody _cachRigidBody;
        private int _groundLayerMask;

        public Vector3 m_moveDirection;
        public float m_speed;
        public ObstacleInfo m_obstacleInfo;

        private Transform _playerTransform;
        private Player _player;

        private float _distanceToScreamSquare;

        public AudioClip[] m_screamClips;        
        public AudioSource m_screamingAudioSource;
        private MTBAudioSettingContainer _audioSetting;

        [SerializeField]
        private ParticleSystem _runSmoke;

        /// <summary>
        /// Horizontal radius of the collider, from its world-space x and z extents. The
        /// setter scales uniformly from the world-space bounds, which already include the current
        /// scale.
        /// </summary>
        public float m_size
        {
            get
            {
                Vector3 extents = _cachCollider.bounds.extents;
                extents.y = 0;
                return extents.magnitude;
            }
            set
            {
                Vector3 extents = _cachCollider.bounds.extents;
                extents.y = 0;
                float scale = value / extents.magnitude;
                _cachTransform.localScale = new Vector3(scale, scale, scale);
            }
        }

        private void Awake()
        {
            _cachCollider = GetComponent(typeof(Collider)) as Collider;
            _cachTransform = transform;
            _cachRigidBody = GetComponent<Rigidbody>();

            // Mask with only the PlayerGround bit, so the ground ray in Start ignores every other
            // layer.
            _groundLayerMask = 1 << LayerMask.NameToLayer("PlayerGround");

            _audioSetting = ApplicationFactory.GetAudioSetting();
            m_screamingAudioSource.mute = _audioSetting.m_muteSoundEffect;
            m_screamingAudioSource.volume = _audioSetting.m_soundEffectVolume;
            // Both handlers are removed in OnDestroy, so the settings object stops calling into
            // this elephant once it is destroyed.
            _audioSetting.me_onSoundEffectVolumeChange += OnSoundEffectVolumeChange;
            _audioSetting.me_onMuteSoundEffectChange += OnMuteSoundEffect;

            GraphicsSetting gfx = ApplicationFactory.GetGraphicSetting();
			if (_runSmoke != null)
			{
				_runSmoke.enableEmission = (EGraphicLevel.HIGH <= gfx.m_currentGraphicLevel);
			}
        }		

        private void Start()
        {
            // Half the collider's height; the bounds centre is placed this far above the ground.
            float elephantRadius = _cachCollider.bounds.extents.y;
            RaycastHit hitInfo;
            
            // Casts down from 2 units above the pivot over 5 * (1 + radius); with radius 1 the ray
            // is 10 units long.
            if (Physics.Raycast(_cachTransform.position + 2 * Vector3.up, Vector3.down, out hitInfo, 5 * (1 + elephantRadius), _groundLayerMask))
            {
                // Shifts by the pivot-to-centre offset so the bounds centre lands radius units
                // above the hit point. A hit at y = 0 with radius 1 puts the centre at y = 1.
                _cachTransform.position = _cachTransform.position - _cachCollider.bounds.center + hitInfo.point + Vector3.up * elephantRadius;
            }

            _cachRigidBody.AddForce(m_speed * m_moveDirection, ForceMode.VelocityChange);

            GameObject goPlayer = GameObject.FindGameObjectWithTag("Player");
            _player = goPlayer.GetComponent(typeof(Player)) as Player;
            _playerTransform = goPlayer.transform;

            InitializeEventClient();

            RegisterCallBackForEvent(OnGameReset, EMTBEventType.GAME_RESET);
            // Starts as 2.5 times the source's max distance and is squared next, to compare
            // against sqrMagnitude; a max distance of 10 gives 625. It is set to zero once the
            // scream has played, so the scream happens once.
            _distanceToScreamSquare = m_screamingAudioSource.maxDistance * 2.5f;
            _distanceToScreamSquare *= _distanceToScreamSquare;

            _cachRigidBody.centerOfMass = Vector3.zero;
        }

		public override void OnDestroy()
        {
			base.OnDestroy();
            _audioSetting.me_onSoundEffectVolumeChange -= OnSoundEffectVolumeChange;
            _audioSetting.me_onMuteSoundEffectChange -= OnMuteSoundEffect;
        }

        private void OnSoundEffectVolumeChange(float volume)
        {
            m_screamingAudioSource.volume = volume;
        }

        private void OnMuteSoundEffect(bool mute)
        {
            m_screamingAudioSource.mute = mute;
        }

        private void OnGameReset()
        {
            GameObject.Destroy(gameObject);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                // Removal delay grows with elephant size and wheel radius and shrinks with player
                // speed. Size 1, wheel radius 0.5 and speed 10 give (4 + 5) / 10 = 0.9 seconds.
                GameObject.Destroy(gameObject, (4 * m_size * m_size + 10 * _player.m_wheelRadius) / _player.m_Speed);
            }
        }

        private void Update()
        {
            Vector3 relativePos = _cachTransform.position - _playerTransform.position;
            // Signed distance along the move direction; a positive value means the elephant is
            // beyond the player in its direction of travel. It is removed once that distance
            // exceeds 5 * m_size, checked on squares as 25 * m_size * m_size.
            float distance = Vector3.Dot(relativePos, m_moveDirection);
            distance *= distance;
            if (Vector3.Dot(relativePos, m_moveDirection) > 0 && distance > 25 * m_size * m_size)
            {
                // Disabling stops further Update calls, since Destroy takes effect only at the end
                // of the frame.
                enabled = false;
                Destroy(gameObject);
            }

            if (_distanceToScreamSquare > 0.0f && (_playerTransform.position - _cachTransform.position).sqrMagnitude < _distanceToScreamSquare)
            {
                _distanceToScreamSquare = 0.0f;
                int clipIndex = UnityEngine.Random.Range(0, m_screamClips.Length);
                m_screamingAudioSource.clip = m_screamClips[clipIndex];
                m_screamingAudioSource.Play();
            }
        }

        private void FixedUpdate()
        {
            var vel = _cachRigidBody.velocity;
            // Only horizontal velocity is corrected: adding the target minus the current
            // horizontal velocity sets it to m_speed * m_moveDirection, and vertical motion from
            // gravity is kept.
            vel.y = 0;

            var rotation = _cachRigidBody.rotation.eulerAngles;
            // Pitch is cleared every step so the body cannot tip forward or back; yaw and roll are
            // kept.
            rotation.x = 0;
            _cachRigidBody.MoveRotation(Quaternion.Euler(rotation));

            _cachRigidBody.AddForce(m_speed * m_moveDirection - vel, ForceMode.VelocityChange);
        }
    }
}
