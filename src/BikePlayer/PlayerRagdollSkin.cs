/*
 * Makes the ragdoll look like the player model. Awake pairs ragdoll and player skinned renderers
 * by object name and indexes the ragdoll's transforms by name. Each OnEnable then gives every
 * paired ragdoll renderer the player's mesh, materials and bone layout, using ragdoll bones of the
 * same names.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Fenrivel.BikePlayer
{
	public class PlayerRagdollSkin : MonoBehaviour {
	
		public GameObject m_playerGO;
		public GameObject m_ragdollGO;
		
		private struct SkinnedMeshMapping
		{
			private SkinnedMeshRenderer _playerSkin;
			private SkinnedMeshRenderer _ragdollSkin;
			
			public SkinnedMeshMapping(SkinnedMeshRenderer playerSkin, SkinnedMeshRenderer ragdollSkin){
				_playerSkin = playerSkin;
				_ragdollSkin = ragdollSkin;
			}
			
			public SkinnedMeshRenderer m_playerSkin{
				get{
					return _playerSkin;
				}
			}
			
			public SkinnedMeshRenderer m_ragdollSkin{
				get{
					return _ragdollSkin;
				}	
			}
			
			public bool IsValid{
				get{
					return _ragdollSkin != null & _playerSkin != null;
				}
			}
		}
		
		private SkinnedMeshMapping[] _skinnedMappings;
		private Dictionary<string, Transform> _transformDict;
	
		// Use this for initialization
		void Awake () {
			
			Component[] playerRagdollSkins = m_ragdollGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);
			Component[] playerSkins = m_playerGO.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);
			
			// There is one slot per ragdoll renderer. A renderer with no same-named player
			// renderer keeps an empty mapping, which IsValid rejects.
			_skinnedMappings = new SkinnedMeshMapping[playerRagdollSkins.Length];
			
			for(int i=0; i < playerRagdollSkins.Length; ++i){
				for(int j=0; j < playerSkins.Length; ++j){
					if(playerRagdollSkins[i].name == playerSkins[j].name){
						_skinnedMappings[i] = new SkinnedMeshMapping(playerSkins[j] as SkinnedMeshRenderer, playerRagdollSkins[i] as SkinnedMeshRenderer);
						break;							
					}	
				}										
			}
			
			
			Component[] transforms = m_ragdollGO.GetComponentsInChildren(typeof(Transform), true);
			
			_transformDict = new Dictionary<string, Transform>();
			
			foreach(Transform trans in transforms){
				// Dictionary.Add throws on a repeated name, so transform names under the ragdoll
				// must be unique.
				_transformDict.Add(trans.name, trans);
			}
			
			
		}
		
		void OnEnable(){
			for(int i=0; i < _skinnedMappings.Length; ++i){
				
				if(!_skinnedMappings[i].IsValid){
					continue;
				}
				SkinnedMeshRenderer ragdollSkin = _skinnedMappings[i].m_ragdollSkin;
				SkinnedMeshRenderer playerSkin = _skinnedMappings[i].m_playerSkin;
				
				Transform[] bones = new Transform[playerSkin.bones.Length];
				for(int j=0; j < bones.Length; ++j){
					// Each player bone needs a ragdoll transform of the same name, or the lookup
					// throws. The array keeps the player's bone order so the copied mesh's bone
					// weights still line up.
					bones[j] = _transformDict[playerSkin.bones[j].name];
				}
				
				ragdollSkin.bones = bones;
				ragdollSkin.sharedMesh = playerSkin.sharedMesh;
				ragdollSkin.sharedMaterials =  playerSkin.sharedMaterials;
				
			}
		}
	}
}
