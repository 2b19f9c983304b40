public enum StoryTypes
{
	// JsonParse.LoadScenario needs a scenario entry for every member except NONE and ST_0000.
	NONE,
	ST_0000,
	ST_0001,
	ST_0002,
	ST_0003,
	ST_0004,
	ST_0005,
	ST_0006
}
