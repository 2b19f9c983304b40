/// <summary>
/// Two goods kinds: NONE, the default value 0, and Combine.
/// </summary>
public enum GoodsType
{
	NONE,
	Combine
}
