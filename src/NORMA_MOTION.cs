public enum NORMA_MOTION
{
	// Tutorial data gives the face as this number.
	NONE,
	IDLE,
	HELLO,
	REFER_0,
	STAR_1,
	STAR_2,
	STAR_3,
	FAIL,
	ANGRY,
	CRY,
	POKERFACE,
	SURSPISE
}
