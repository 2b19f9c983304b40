public enum TutorialTypes
{
	// Tutorial data gives the type as this number; type 0 is a message step (TutorialStruct
	// reads charpos, face and text for it), also named GAME.
	Message = 0,
	Action = 1,
	GAME = 0
}
