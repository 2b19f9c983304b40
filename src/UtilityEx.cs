using UnityEngine;
using System;

/// <summary>
/// Small helpers: the device language as SystemLanguageEx, a deep copy, a quadratic Bezier point,
/// a long lerp and a number with thousands commas.
/// </summary>
public static class UtilityEx
{
	/// <summary>
	/// The device language; one the game does not name is English.
	/// </summary>
	public static SystemLanguageEx GetCurLanguageEx()
	{
		string name = Application.systemLanguage.ToString();
		if (Enum.IsDefined(typeof(SystemLanguageEx), name))
			return (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), name);
		return SystemLanguageEx.English;
	}

	/// <summary>
	/// A copy that shares nothing with the original (through a JSON round trip of its public
	/// data), e.g. a list that can be emptied while the original stays.
	/// </summary>
	public static object DeepCopy(object source)
	{
		if (source == null)
			return null;

		Type type = source.GetType();
		string json = System.Text.Json.JsonSerializer.Serialize(source, type);
		return System.Text.Json.JsonSerializer.Deserialize(json, type);
	}

	/// <summary>
	/// The point at t (0..1) on the quadratic Bezier curve from start through the control point
	/// to end.
	/// </summary>
	public static Vector3 GetVector3Bezier3Curve(Vector3 start, Vector3 control, Vector3 end, float t)
	{
		float u = 1f - t;
		return start * (u * u) + control * (2f * u * t) + end * (t * t);
	}

	// from + (to - from) * t with t clamped to 0..1, e.g. 0, 1000, 0.25 -> 250.
	public static long Lerp(long from, long to, float t)
	{
		return from + (long)((to - from) * (double)Mathf.Clamp01(t));
	}

	// 1234567 -> "1,234,567"
	public static string SetCountComma(long count)
	{
		return string.Format("{0:#,0}", count);
	}
}
