using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Items
{
	/// <summary>
	/// A score item on the nut line: one more item for the score.
	/// </summary>
	public class ItemScore : ItemBase
	{
		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_SCORE;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			EMTBEvent.SendEvent(EMTBEventType.SCORE_COLLECTED);
		}
	}
}
