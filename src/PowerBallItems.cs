/// <summary>
/// Seven values in declared order, numbered from SPIN_FREE as 0 through MATCH_4 as 6.
/// </summary>
public enum PowerBallItems
{
	SPIN_FREE,
	SPIN_COIN,
	SPIN_TICKET,
	MATCH_1,
	MATCH_2,
	MATCH_3,
	MATCH_4
}
