/// <summary>
/// Two motion states, WAIT = 0 and TOUCH = 1, with the same member names as BeautySalon's motion
/// enum.
/// </summary>
public enum BENCH_MOTION
{
	WAIT,
	TOUCH
}
