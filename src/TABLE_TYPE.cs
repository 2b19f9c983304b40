/// <summary>
/// ThemeShop passes NONE to Bowl.InitBowl for a bowl made at a stand.
/// </summary>
public enum TABLE_TYPE
{
	NONE,
	FIRST,
	SECOND
}
