public enum AreaItems
{
	// NONE, None and CNT are the one value 0: every Enum.GetValues loop skips the non-area under one
	// of these names (JsonParse.LoadArea needs an area file entry for every other member), and area
	// 0 is the ranking item's area in the item shop table.
	NONE = 0,
	None = 0,
	CNT = 0,
	// A_NNNN = NNNN, so an area parses from its name ("A_0003") or its number ("3").
	A_0001 = 1,
	A_0002 = 2,
	A_0003 = 3,
	A_0004 = 4,
	A_0005 = 5,
	A_0006 = 6,
	A_0007 = 7,
	A_0008 = 8,
	A_0009 = 9,
	A_0010 = 10,
	A_0011 = 11,
	A_0012 = 12,
	A_0013 = 13,
	A_0014 = 14,
	A_0015 = 15,
	A_0016 = 16,
	A_0017 = 17,
	A_0018 = 18,
	A_1001 = 1001
}
