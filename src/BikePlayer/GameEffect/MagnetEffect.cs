/*
 * Works as a magnet for as long as it runs. Each LateUpdate scans every loaded ItemBase and sets
 * each enabled coin or score item within MAGNET_RADIUS of the rider to collect itself at once.
 * m_coinCollectedMultiply reports the multiplier given at construction. Apply and Deapply switch
 * the magnet look and send the matching events.
 */
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// Pulls the nuts and score items within MAGNET_RADIUS of the rider to it, and multiplies the
	/// nuts collected meanwhile.
	/// </summary>
	public class MagnetEffect : GameEffectBase
	{
		public const float MAGNET_RADIUS = 10.0f;

		private readonly Transform _playerTransform;
		private readonly PlayerMagnetRenderer _magnetRenderer;
		private readonly int _coinMultiply;

		public override int m_coinCollectedMultiply { get { return _coinMultiply; } }

		public MagnetEffect(Transform playerTransform, PlayerMagnetRenderer magnetRenderer, float duration, int coinMultiply, System.Action<GameEffectBase> onEnd)
			: base(EGameEffectType.COIN_MAGNET, duration, onEnd)
		{
			_playerTransform = playerTransform;
			_magnetRenderer = magnetRenderer;
			_coinMultiply = coinMultiply;
		}

		public override void Apply(IPlayerGameEffect player, GameObject playerObject)
		{
			base.Apply(player, playerObject);
			if (_magnetRenderer != null)
			{
				_magnetRenderer.TurnOn();
			}
			EMTBEvent.SendEvent(EMTBEventType.MAGNET_EFFECT_ON);
		}

		public override void LateUpdate()
		{
			// Comparing squared distances avoids a square root per item. With a radius of 10 the
			// limit is 100, so an item 8 units away (64) is pulled in and one 11 units away (121)
			// is not.
			float sqrRadius = MAGNET_RADIUS * MAGNET_RADIUS;
			// FindObjectsOfType searches the whole loaded scene every frame, so the cost grows
			// with the number of items.
			foreach (ItemBase item in Object.FindObjectsOfType(typeof(ItemBase)))
			{
				ItemBase.EItemtype itemType = item.GetItemType();
				if (item.enabled && (itemType == ItemBase.EItemtype.ESIT_COIN || itemType == ItemBase.EItemtype.ESIT_SCORE)
					&& (item.transform.position - _playerTransform.position).sqrMagnitude <= sqrRadius)
				{
					item.SetAutoCollect(0.0f);
				}
			}
		}

		public override void Deapply()
		{
			if (_magnetRenderer != null)
			{
				_magnetRenderer.TurnOff();
			}
			EMTBEvent.SendEvent(EMTBEventType.MAGNET_EFFECT_OFF);
			base.Deapply();
		}

		public override void DrawGizmos()
		{
			// Draws the pull range around the rider in the editor's scene view.
			Gizmos.DrawWireSphere(_playerTransform.position, MAGNET_RADIUS);
		}
	}
}
