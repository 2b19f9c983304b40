/// <summary>
/// The master's cheer: TIME plays the "time" animation, GOOD plays "good".
/// </summary>
public enum MASTER_MOTION
{
	GOOD,
	TIME
}
