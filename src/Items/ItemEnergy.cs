using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Items
{
	/// <summary>
	/// An energy can: ENERGY_PER_CAN energy times m_energyTimes (the tutorial's cans count five).
	/// </summary>
	public class ItemEnergy : ItemBase
	{
		public const float ENERGY_PER_CAN = 30.0f;

		public float m_energyTimes = 1.0f;

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_ENERGY;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			player.AddEnergy(ENERGY_PER_CAN * m_energyTimes);
			EMTBEvent.SendEvent(EMTBEventType.ENERGY_REGEN_EFFECT);
		}
	}
}
