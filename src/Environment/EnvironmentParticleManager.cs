/*
 * Switches ambient particle effects to match the category of the block the player is on. Start
 * finds the LevelConstructor and GameManager objects by name. Each Update compares the current
 * block category with the last one seen and, on a change, stops the old system and activates the
 * matching forest, cave, castle or open-field system. The chosen system starts playing only once
 * the game speed reaches 5.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.Environment
{
	/// <summary>
	/// Environment particle manager. 
	/// Activate the particle effect based on the current enviornment
	/// </summary>
	public class EnvironmentParticleManager : MonoBehaviour
	{
		public ParticleSystem 		m_forestParticleSystem;
		public ParticleSystem		m_caveParticleSystem;
		public ParticleSystem		m_openFieldParticleSystem;
		public ParticleSystem		m_castleParticleSystem;

		private ILevelInfo			_levelInfo;
		private IGameInformation	_gameInfo;


		// Private variable associate with current environment
		private ParticleSystem		_currentParticleSystem;
		private BlockInfo.EBlockCategory		_currentCategory;

		public EnvironmentParticleManager ()
		{
		}

		void Start()
		{
			GameObject levelConstructor = GameObject.Find("LevelConstructor");
			_levelInfo = (ILevelInfo)levelConstructor.GetComponent(typeof(ILevelInfo));

			GameObject gameManagerObj = GameObject.Find("GameManager");
			_gameInfo = (IGameInformation)gameManagerObj.GetComponent(typeof(IGameInformation));

			// INVALID makes the first Update treat the current block as a change.
			_currentCategory = BlockInfo.EBlockCategory.INVALID;
		}
	

		void Update()
		{
			// If environment changed, activate new environment replacing the old one
			if(_currentCategory != _levelInfo.m_currentInstantBlockInfo.m_blockCategory)
			{
				BlockInfo.EBlockCategory newEnvCategory = _levelInfo.m_currentInstantBlockInfo.m_blockCategory;
				// Deactivate Old Enviroment
				if(_currentParticleSystem != null)
				{
					// Only the emission stops; the old system's GameObject stays active.
					_currentParticleSystem.Stop();
					_currentParticleSystem = null;
				}

				switch(newEnvCategory)
				{
				case BlockInfo.EBlockCategory.FOREST_FLAT:
				case BlockInfo.EBlockCategory.FOREST_UPHILL:
				case BlockInfo.EBlockCategory.FOREST_DOWNHILL:
					_currentParticleSystem = m_forestParticleSystem;
					break;
							
				case BlockInfo.EBlockCategory.CAVE:
					_currentParticleSystem = m_caveParticleSystem;
					break;
					
				case BlockInfo.EBlockCategory.CASTLE:
					_currentParticleSystem = m_castleParticleSystem;
					break;					
				case BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT:
					_currentParticleSystem = m_openFieldParticleSystem;
					break;
	
				// Categories without a case, such as CASTLE_INDOOR or VOLCANO, leave no system
				// running.
				default:
					break;
				}
				
				if( _currentParticleSystem != null )
				{
					if(!_currentParticleSystem.gameObject.activeSelf)
					{
						_currentParticleSystem.gameObject.SetActive(true);
					}
				}

				_currentCategory = _levelInfo.m_currentInstantBlockInfo.m_blockCategory;
			}

			// activate the particle when speed is maximum
			if(_currentParticleSystem != null)
			{
				// Play is retried on every Update until the system is playing. Speed dropping
				// below 5 later does not stop it.
				if(!_currentParticleSystem.isPlaying && _gameInfo.m_speed >= 5.0f)
				{
					_currentParticleSystem.Play();
				}
			}
		}
	}
}
