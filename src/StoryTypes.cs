public enum StoryTypes
{
	// JsonParse.LoadScenario needs a scenario entry for every member except NONE and ST_0000.
	NONE,
	ST_0000
}
