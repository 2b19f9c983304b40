public enum CostumeParts
{
	// Four parts (arrays of 4 in NormaAutoWear are indexed by part); the NEW_ names are the
	// same four parts under their newer names.
	DRESS = 0,
	HAIR = 1,
	EYE = 2,
	DOLL = 3,
	NEW_CLOTHES = DRESS,
	NEW_HAIR = HAIR,
	NEW_ACCESSORY = EYE,
	NEW_BAG = DOLL
}
