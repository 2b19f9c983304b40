public enum UpgradeAttribute
{
	// The upgrade table's function ids (JsonParse.InitDictionary), also the server's func_id.
	OperationTime = 0,
	Slot = 1,
	Price = 2,
	PlayTime = 3,
	WaitTime = 4,
	Bonus = 5
}
