/// <summary>
/// Six guest faces, named in lower case; idle is the default value 0.
/// </summary>
public enum GuestFaceTypes
{
	idle,
	pokerface,
	star2,
	angry,
	cry,
	surprised
}
