public enum InGameItems
{
	// Names come from the server and the item shop table (unknown names are skipped with
	// Enum.IsDefined); IT_ is an in-game item, ITI_ its special-store version.
	IT_0022,
	IT_0046,
	ITI_0022,
	ITI_0046
}
