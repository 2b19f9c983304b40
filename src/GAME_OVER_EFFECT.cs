/// <summary>
/// Game-over effect kinds; TIME_OVER is its only value.
/// </summary>
public enum GAME_OVER_EFFECT
{
	TIME_OVER
}
