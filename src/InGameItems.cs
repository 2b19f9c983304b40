public enum InGameItems
{
	// Names come from the server and the item shop table (unknown names are skipped with
	// Enum.IsDefined); IT_ is an in-game item, ITI_ its special-store version.
	IT_0007,
	IT_0008,
	IT_0009,
	IT_0022,
	IT_0046,
	ITI_0007,
	ITI_0008,
	ITI_0009,
	ITI_0022,
	ITI_0046
}
