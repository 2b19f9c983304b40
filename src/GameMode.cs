public enum GameMode
{
	// NORMAL and MASTER index the two-slot arrays of CircleManager and CycleStageManager.
	NORMAL = 0,
	MASTER = 1,
	RANKING = 2,
	NONE = 3
}
