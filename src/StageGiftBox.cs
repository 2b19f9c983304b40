public enum StageGiftBox
{
	// NONE and GB_Non are both "no gift box", the default 0; GB_NNNN = NNNN.
	NONE = 0,
	GB_Non = 0,
	GB_0001 = 1,
	GB_0002 = 2,
	GB_0005 = 5
}
