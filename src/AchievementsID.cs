/// <summary>
/// Google Play achievement ids, passed to GooglePlayManager.Achievements(string).
/// </summary>
public static class AchievementsID
{
	public const string BUY_SOMETHING = "<ACHIEVEMENT_ID_BUY_SOMETHING>";
}
