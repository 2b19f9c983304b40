/// <summary>
/// None is 0, the default; icon names use the number, e.g. Gem → "icon_2_on".
/// </summary>
public enum MoneyTypes
{
	None,
	Coin,
	Gem,
	Energy,
	Tiara,
	Ticket,
	FreeEngrgy,
	Heart
}
