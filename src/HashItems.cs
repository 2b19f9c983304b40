/// <summary>
/// Names the tables whose hashes and saved data LocalData keeps.
/// </summary>
public enum HashItems
{
	USER,
	AREAS,
	QUEST,
	STAGES,
	MSTAGES,
	ITEMS
}
