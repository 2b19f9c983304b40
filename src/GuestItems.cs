public enum GuestItems
{
	// C_NNNN = NNNN: guests below 31 are the ones VisitorPopup lists; None holds totals.
	None = 0,
	C_0001 = 1,
	C_0002 = 2,
	C_0003 = 3,
	C_0004 = 4,
	C_0005 = 5,
	C_0006 = 6,
	C_0007 = 7,
	C_0008 = 8,
	C_1002 = 1002,
	C_1004 = 1004,
	C_1005 = 1005,
	C_1006 = 1006,
	C_1007 = 1007,
	C_2002 = 2002,
	C_2003 = 2003,
	C_2004 = 2004,
	C_2008 = 2008,
	C_9000 = 9000
}
