public enum ScenarioTapKind
{
	// Index of the scenario popup tab.
	Episode = 0,
	Photo = 1,
	Visitor = 2
}
