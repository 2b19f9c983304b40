/// <summary>
/// NoQuest until given, NotEnought in progress, Complete once Count reaches MaxCount; server values
/// 0–2 map in this order.
/// </summary>
public enum GuestQuestStatus
{
	NoQuest,
	NotEnought,
	Complete
}
