using SimpleJSON;

/// <summary>
/// One stage's best record as the server keeps it: STAR (0 to 3, 0 = not cleared) and SCORE.
/// A stage with no record is a StageScore of 0 and 0.
/// </summary>
public class StageScore
{
	public int STAGE;
	public int SCORE;
	public int STAR;

	public StageScore(int stage)
	{
		STAGE = stage;
	}

	public StageScore(int stage, int score, int star)
	{
		STAGE = stage;
		SCORE = score;
		STAR = star;
	}

	/// <summary>
	/// Reads either the server's object {stage, score, star} or the local cache's array [stage, score, star].
	/// </summary>
	public StageScore(JSONNode json)
	{
		if(json is JSONArray)
		{
			STAGE = json[0].AsInt;
			SCORE = json[1].AsInt;
			STAR = json[2].AsInt;
		}
		else
		{
			STAGE = json["stage"].AsInt;
			SCORE = json["score"].AsInt;
			STAR = json["star"].AsInt;
		}
	}

	/// <summary>
	/// The local cache form, [stage, score, star], the one friends' maps read back.
	/// </summary>
	public JSONNode ToCache()
	{
		JSONArray arr = new JSONArray();
		arr.Add(STAGE.ToString());
		arr.Add(SCORE.ToString());
		arr.Add(STAR.ToString());
		return arr;
	}
}
