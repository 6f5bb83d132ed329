using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// A short glow on the rider each time an energy can refills it.
	/// </summary>
	public class PlayerEnergyRenderer : PlayerEffectRenderer
	{
		public float m_showDuration = 1.0f;

		private float _timeLeft;

		void Start()
		{
			RegisterCallBackForEvent(OnEnergyRegen, EMTBEventType.ENERGY_REGEN_EFFECT);
		}

		private void OnEnergyRegen()
		{
			_timeLeft = m_showDuration;
			TurnOn();
		}

		void Update()
		{
			if (_timeLeft > 0.0f)
			{
				_timeLeft -= Time.deltaTime;
				if (_timeLeft <= 0.0f)
				{
					TurnOff();
				}
			}
		}
	}
}
