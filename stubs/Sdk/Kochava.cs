// Stand-in for the Kochava tracker (attribution events): records each call in Tracker.Calls and sends nothing.
using System.Collections.Generic;

namespace Kochava
{
	public enum DebugLogLevel { none, error, warn, info, debug, trace }

	public enum EventType { Purchase }

	public class Event
	{
		public Event(EventType type) { this.type = type; }
		public EventType type;
		public string orderId;
		public string name;
		public double price;
		public string currency;
	}

	public static class Tracker
	{
		public static readonly List<string> Calls = new List<string>();

		public static class Config
		{
			public static void SetAppGuid(string appGuid) { Calls.Add("SetAppGuid " + appGuid); }
			public static void SetLogLevel(DebugLogLevel level) { Calls.Add("SetLogLevel " + level); }
		}

		public static void Initialize() { Calls.Add("Initialize"); }

		public static void SendEvent(string eventName, string eventInfo) { Calls.Add("SendEvent " + eventName + " " + eventInfo); }

		public static void SendEvent(Event e)
		{
			Calls.Add("SendEvent " + e.type + " " + e.orderId + " " + e.name + " " + e.price + " " + e.currency);
		}
	}
}
