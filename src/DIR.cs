/// <summary>
/// Horizontal direction, with NONE for no direction.
/// </summary>
public enum DIR
{
	NONE,
	LEFT,
	RIGHT
}
