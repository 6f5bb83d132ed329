using System;
using UnityEngine;

namespace Fenrivel.Config
{
	/// <summary>
	/// AWS keys and region, and the retry settings of the game-server client.
	/// </summary>
	[Serializable]
	public class AWSConfig : IAWSRetryConfig
	{
		public string m_accessKey;
		public string m_secretKey;
		public string m_defaultRegion;
		[SerializeField] private int _maxCollisionth;
		[SerializeField] private float _collisionTimeSlot;
		[SerializeField] private int _maxRetry;

		public int m_maxCollisionth
		{
			get { return _maxCollisionth; }
		}

		public float m_collisionTimeSlot
		{
			get { return _collisionTimeSlot; }
		}

		public int m_maxRetry
		{
			get { return _maxRetry; }
		}
	}
}
