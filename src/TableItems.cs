public enum TableItems
{
	// Table ids named in the code ("T_3001" in CycleStageManager, "T_17002" in SoftDrink).
	T_3001 = 3001,
	T_17002 = 17002
}
