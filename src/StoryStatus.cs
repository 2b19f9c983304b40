/// <summary>
/// A story's state for the player; each StoryStruct starts at NONE until ScenarioData sets it.
/// </summary>
public enum StoryStatus
{
	NONE,
	CLOSE,
	OPEN,
	NEW
}
