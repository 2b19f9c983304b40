public enum StoreTapKind
{
	// Index of the store tab (StorePopupBase.btnTap, StoreDisplayPopup.objPrefab).
	Energy = 0,
	Gem = 1,
	Coin = 2,
	Tiara = 3,
	Package = 4,
	Event = 5
}
