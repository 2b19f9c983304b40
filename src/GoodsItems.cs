public enum GoodsItems
{
	// JsonParse.LoadGoods needs a goods table entry for every member except NONE.
	NONE = 0,
	G_1001 = 1001,
	G_1002 = 1002,
	G_1003 = 1003,
	G_1005 = 1005,
	G_1007 = 1007,
	G_1009 = 1009,
	G_1011 = 1011,
	G_2001 = 2001,
	G_2028 = 2028,
	G_3001 = 3001,
	G_3002 = 3002,
	G_3014 = 3014,
	G_4001 = 4001,
	G_4002 = 4002,
	G_4006 = 4006,
	G_4008 = 4008,
	G_4009 = 4009,
	G_4012 = 4012,
	G_5001 = 5001,
	G_6001 = 6001,
	G_7001 = 7001,
	G_8001 = 8001
}
