public enum BowlItems
{
	None = 0,
	B_3001 = 3001,
	B_13001 = 13001,
	B_18001 = 18001
}
