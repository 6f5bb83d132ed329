using Fenrivel.AoE;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.AoE
{
	/// <summary>
	/// Area of Effect for Mud.
	/// Trigger enter.
	/// </summary>
	public class MudAoE : AoEBase
	{
		#region
		public MudBeast m_beastPrefab;

		/// <summary>
		/// Caches the Player per collider instance ID so the component lookup runs once per
		/// collider, not every physics step.
		/// </summary>
		private Dictionary<int, Player> _playerDict;
		#endregion

		#region
		protected override void Awake()
		{
			base.Awake();
			_playerDict = new Dictionary<int, Player>();
		}

		private Player GetPlayer(Collider collider)
		{
			Player foundPlayer;
			int id = collider.GetInstanceID();
			if (_playerDict.TryGetValue(id, out foundPlayer))
			{
				return foundPlayer;
			}
			// This assumes the collider has an attached rigidbody, otherwise this line throws. A
			// null result is cached too, so non-player colliders are not looked up again.
			foundPlayer = collider.attachedRigidbody.GetComponent(typeof(Player)) as Player;
			_playerDict.Add(id, foundPlayer);
			return foundPlayer;
		}

		private void ApplyMudEffect(Collider collider)
		{

			Player player = GetPlayer(collider);

			// Mud applies at any safety level here (the effect itself spares a protected rider). If
			// a mud effect already exists, RefreshExistEffect renews it instead of stacking a second one.
			if (player != null && player.m_safetyType >= Player.ESafetyType.EST_NONE && player.RefreshExistEffect(EGameEffectType.MUD) == false)
			{
				MudEffect mudEffect = new MudEffect(player, m_beastPrefab, null);
				player.ApplyGameEffect(mudEffect);
			}
		}
		#endregion

		#region Unity's Method

		void OnDestroy()
		{
			_playerDict.Clear();
			_playerDict = null;
		}

		void OnTriggerEnter(Collider collider)
		{
			ApplyMudEffect(collider);
		}

		/// <summary>
		/// Stay also applies mud so an effect that runs out while the rider is still inside is
		/// renewed.
		/// </summary>
		void OnTriggerStay(Collider collider)
		{
			ApplyMudEffect(collider);
		}
		#endregion
	}
}
