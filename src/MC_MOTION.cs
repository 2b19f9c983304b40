/// <summary>
/// Motion values in declared order, from HI_1 (0) to BAD (10).
/// </summary>
public enum MC_MOTION
{
	HI_1,
	HI_2,
	WAIT_0,
	WAIT_1,
	WAIT_2,
	TOUCH,
	TOUCH_WAIT,
	IN,
	OUT,
	GOOD,
	BAD
}
