/// <summary>
/// Gas stove animation states; OFF loops the Spine animation "off" from setup pose.
/// </summary>
public enum TACO_GASSTOVE_MOTION
{
	OFF
}
