public enum BowlItems
{
	None = 0,
	B_13001 = 13001
}
