using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Particles{
	/// <summary>
	/// Trail renderer manager.
	/// </summary>
	public class TrailRendererManager : EventMonoBehavior {
		public GameObject m_trailRendererPrefab;
		private Fenrivel.BikePlayer.Player _player;
		private Material _trailMaterial;
		private GameObject _trailRendererInstance;
		private List<GameObject> _dumpedTrailRendererInstanceList;
		private bool _emitTrail;
		int _count;

		const int MAX_SCALE_AT_DEFAULT_SPEED = 120;

		void Start() {
			InitializeEventClient();
			// Assumes an object named "Player" with a Player component exists when Start runs.
			_player = GameObject.Find("Player").GetComponent(typeof(Fenrivel.BikePlayer.Player)) as Fenrivel.BikePlayer.Player;		//not nice to search by name but can't pass to constructor
			_dumpedTrailRendererInstanceList = new List<GameObject>();
			_emitTrail = false;

			RegisterCallBackForEvent( OnRestartTrail	, Fenrivel.Events.EMTBEventType.GAME_RESET );
			RegisterCallBackForEvent( OnRestartTrail	, Fenrivel.Events.EMTBEventType.RETRY_AT_CHECK_POINT );
		}

		/// <summary>
		/// Raises the restart trail event. It will destory all dumped instances and create a new instance. 
		/// note: that previous instance isn't dumped but previous instance may then want to remain some 
		/// trails for a second.
		/// </summary>
		private void OnRestartTrail(){
			DropCurrentTrailRenderer();
			
			foreach ( var trailRenderer in _dumpedTrailRendererInstanceList ) {
				Destroy( trailRenderer );
			}
			
			_dumpedTrailRendererInstanceList.Clear();
		}

		/// <summary>
		/// Whenever I want to drop the current instance 
		/// => for some reason, instance isn't drop could cause a wierd effect.
		/// </summary>
		public void DropCurrentTrailRenderer() {
			if(_trailRendererInstance != null) {
				// Unparenting leaves the old trail where it is, so it can fade out instead of
				// moving with the bike.
				_trailRendererInstance.transform.parent = null;					// make gameObject to not call Destroy() immedietly
				_dumpedTrailRendererInstanceList.Add(_trailRendererInstance);	//add to be destroy memory
				_trailRendererInstance = null;									//drop current data without call Destroy
			}
		}

		/// <summary>
		/// Creates a new instance. oh well....
		/// </summary>
		public void CreateNewInstance() {
			DropCurrentTrailRenderer();
			_count += 1;
			_trailRendererInstance = Instantiate(m_trailRendererPrefab) as GameObject;	//instantiate New instance;
			_trailRendererInstance.transform.parent = this.transform;					//update parent
			_trailRendererInstance.transform.localPosition = new Vector3(0 , 0, 0);		//bug proof reset localPos
			_trailRendererInstance.name = "TrailRendererInstance";
			
			var trailRenderer = _trailRendererInstance.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
			_trailMaterial = trailRenderer.material;
		}

		void FixedUpdate() {
			// Keeps at most two dropped trails alive, destroying the oldest one each physics step
			// beyond that.
			if ( _dumpedTrailRendererInstanceList.Count > 2 ) {
				var trailRenderer = _dumpedTrailRendererInstanceList[ 0 ];
				_dumpedTrailRendererInstanceList.RemoveAt( 0 );
				
				Destroy( trailRenderer );
			}

			// A trail starts only while the height is below ground by at least 0.01 and speed is
			// at least 2, and is dropped as soon as either stops.
			if ( _player.m_HeightFromGround <= -0.01f && _player.m_Speed >= 2) {
				if ( !_emitTrail ) { 
					_emitTrail = true;
					CreateNewInstance(); 
				}

			} else if ( _emitTrail ) {
				_emitTrail = false;
				DropCurrentTrailRenderer();
			}
			
			// _trailMaterial keeps pointing at the last created trail's material after a drop, so
			// a fading trail keeps its scale updated.
			if ( _trailMaterial != null ) {
				Vector2 textureScale = _trailMaterial.mainTextureScale;
				// Scale grows linearly with speed; at minimum speed it is 120, and at twice that
				// speed it is 240.
				textureScale.x = _player.m_Speed * MAX_SCALE_AT_DEFAULT_SPEED / _player.m_minimumSpeed;
				_trailMaterial.mainTextureScale = textureScale;
			}
		}
	}
}
