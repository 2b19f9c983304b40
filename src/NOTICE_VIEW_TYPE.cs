/// <summary>
/// Two view types: ALWAYS (0, the default) and ONCE (1).
/// </summary>
public enum NOTICE_VIEW_TYPE
{
	ALWAYS,
	ONCE
}
