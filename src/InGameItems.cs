public enum InGameItems
{
	// Names come from the server and the item shop table (unknown names are skipped with
	// Enum.IsDefined); IT_ is an in-game item, ITI_ its special-store version.
	IT_0007,
	IT_0008,
	IT_0009,
	IT_0022,
	IT_0046,
	IT_0047,
	IT_0048,
	IT_0049,
	IT_0050,
	IT_0051,
	IT_0052,
	IT_0053,
	IT_0054,
	ITI_0007,
	ITI_0008,
	ITI_0009,
	ITI_0022,
	ITI_0046,
	ITI_0047,
	ITI_0048,
	ITI_0049,
	ITI_0050,
	ITI_0051,
	ITI_0052,
	ITI_0053,
	ITI_0054
}
