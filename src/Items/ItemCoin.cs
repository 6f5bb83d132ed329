using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Items
{
	/// <summary>
	/// A nut: worth the number of its type (a blue ENCT_2 counts two, a red ENCT_3 three), times
	/// the rider's coin multiplier when the game counts it.
	/// </summary>
	public class ItemCoin : ItemBase
	{
		public enum ENutCoinType
		{
			ENCT_1 = 1,
			ENCT_2 = 2,
			ENCT_3 = 3,
		}

		public ENutCoinType m_coinType = ENutCoinType.ENCT_1;

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_COIN;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			EMTBEvent.SendEvent(EMTBEventType.COIN_COLLECTED, (int)m_coinType);
		}
	}
}
