// Stand-in for the GameAnalytics SDK (not the real service): events are kept in memory and logged, never sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK.Events
{
	/// <summary>
	/// One recorded event. Kind is "Design" or "Business"; the other fields are those the event was given.
	/// </summary>
	public sealed class GameAnalyticsEvent
	{
		public string Kind;
		public string EventName;
		public float? Value;
		public string Currency;
		public int Amount;
		public string ItemType;
		public string ItemId;
		public string CartType;

		public override string ToString()
		{
			if (Kind == "Business")
			{
				return "Business " + Currency + " " + Amount + " " + ItemType + ":" + ItemId + " (" + CartType + ")";
			}
			return "Design " + EventName + (Value.HasValue ? " = " + Value.Value : string.Empty);
		}
	}

	/// <summary>
	/// Every event sent through GA_Design and GA_Business, oldest first.
	/// </summary>
	public static class GameAnalyticsStandIn
	{
		private static readonly List<GameAnalyticsEvent> _events = new List<GameAnalyticsEvent>();

		internal static void Record(GameAnalyticsEvent gaEvent)
		{
			_events.Add(gaEvent);
			UnityEngine.Debug.Log("[GameAnalytics stand-in] " + gaEvent);
		}
	}

	public static class GA_Design
	{
		public static void NewEvent(string eventName)
		{
			GameAnalyticsStandIn.Record(new GameAnalyticsEvent { Kind = "Design", EventName = eventName });
		}

		public static void NewEvent(string eventName, float eventValue)
		{
			GameAnalyticsStandIn.Record(new GameAnalyticsEvent { Kind = "Design", EventName = eventName, Value = eventValue });
		}
	}

	public static class GA_Business
	{
		public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			GameAnalyticsStandIn.Record(new GameAnalyticsEvent
			{
				Kind = "Business",
				Currency = currency,
				Amount = amount,
				ItemType = itemType,
				ItemId = itemId,
				CartType = cartType
			});
		}
	}
}

namespace GameAnalyticsSDK.Wrapper
{
	/// <summary>
	/// src/GameAnalyticsSDK/GameAnalytics.cs imports this namespace; nothing from it is used.
	/// </summary>
	public static class GameAnalyticsWrapperStandIn
	{
	}
}
