/// <summary>
/// Two sound categories, BGM and EFFECT, with values 0 and 1.
/// </summary>
public enum SOUND_TYPE
{
	BGM,
	EFFECT
}
