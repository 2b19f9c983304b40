public enum TutorialCharPos
{
	// Tutorial data gives the character position as this number.
	Left = 0,
	Right = 1
}
