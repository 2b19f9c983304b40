using System;
using System.Collections.Generic;
using System.Globalization;
using Kernys.Bson;

/// <summary>
/// Shared readers for the rows of the static data tables (BSON). An absent key or a BSON null
/// gives the default, so a table row may leave out what it does not use.
/// </summary>
internal static class StaticRow
{
	public static bool Has(BSONObject row, string key)
	{
		return row != null && row.ContainsKey(key) && row[key] != null && row[key].valueType != BSONValue.ValueType.None;
	}

	public static int Int(BSONObject row, string key, int def = 0)
	{
		if (!Has(row, key))
			return def;
		return row[key].int32Value;
	}

	public static double Double(BSONObject row, string key, double def = 0)
	{
		if (!Has(row, key))
			return def;
		return row[key].doubleValue;
	}

	public static string Str(BSONObject row, string key, string def = "")
	{
		if (!Has(row, key))
			return def;
		BSONValue value = row[key];
		if (value.valueType == BSONValue.ValueType.Object || value.valueType == BSONValue.ValueType.Array)
			return def;
		return value.stringValue;
	}

	// true/false, a number (not 0 is true) or the text "true"/"false".
	public static bool Bool(BSONObject row, string key, bool def = false)
	{
		if (!Has(row, key))
			return def;
		BSONValue value = row[key];
		if (value.valueType == BSONValue.ValueType.String)
		{
			bool b;
			if (bool.TryParse(value.stringValue, out b))
				return b;
		}
		return value.int32Value != 0;
	}

	// A member name of T; an empty or unknown name gives def.
	public static T Enum<T>(string name, T def) where T : struct
	{
		if (string.IsNullOrEmpty(name) || !System.Enum.IsDefined(typeof(T), name))
			return def;
		return (T)System.Enum.Parse(typeof(T), name);
	}

	public static T Enum<T>(BSONObject row, string key, T def) where T : struct
	{
		return Enum<T>(Str(row, key, string.Empty), def);
	}

	// An array of strings, or a single string as a list of one.
	public static List<string> Strings(BSONObject row, string key)
	{
		List<string> ret = new List<string>();
		if (!Has(row, key))
			return ret;
		BSONArray array = row[key] as BSONArray;
		if (array == null)
		{
			ret.Add(row[key].stringValue);
			return ret;
		}
		for (int i = 0; i < array.Count; i++)
		{
			ret.Add(array[i].stringValue);
		}
		return ret;
	}

	// An array of numbers, or a single number as a list of one.
	public static List<int> Ints(BSONObject row, string key)
	{
		List<int> ret = new List<int>();
		if (!Has(row, key))
			return ret;
		BSONArray array = row[key] as BSONArray;
		if (array == null)
		{
			ret.Add(row[key].int32Value);
			return ret;
		}
		for (int i = 0; i < array.Count; i++)
		{
			ret.Add(array[i].int32Value);
		}
		return ret;
	}

	// The child rows of an array, or the values of an object in key order.
	public static List<BSONObject> Rows(BSONObject row, string key)
	{
		List<BSONObject> ret = new List<BSONObject>();
		if (!Has(row, key))
			return ret;
		BSONArray array = row[key] as BSONArray;
		if (array != null)
		{
			for (int i = 0; i < array.Count; i++)
			{
				BSONObject child = array[i] as BSONObject;
				if (child != null)
					ret.Add(child);
			}
			return ret;
		}
		BSONObject obj = row[key] as BSONObject;
		if (obj != null)
		{
			foreach (string k in obj.Keys)
			{
				BSONObject child = obj[k] as BSONObject;
				if (child != null)
					ret.Add(child);
			}
		}
		return ret;
	}

	// A date as Unix seconds (UTC) or as text such as "2019-01-31 09:00:00" (read as UTC).
	public static DateTime Date(BSONObject row, string key, DateTime def)
	{
		if (!Has(row, key))
			return def;
		BSONValue value = row[key];
		if (value.valueType != BSONValue.ValueType.String)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value.doubleValue);
		}
		DateTime date;
		if (DateTime.TryParse(value.stringValue, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
			return date;
		return def;
	}

	// One text of the language table: {id: {name, description1, description2}}. A missing entry
	// gives def.
	public static string Text(Dictionary<string, Dictionary<string, string>> text, string id, string field, string def)
	{
		if (text == null || id == null || !text.ContainsKey(id) || !text[id].ContainsKey(field))
			return def;
		return text[id][field];
	}

	public static string Text(Dictionary<string, string> text, string field, string def)
	{
		if (text == null || !text.ContainsKey(field))
			return def;
		return text[field];
	}

	// The first line of a language message by its key; a value that is not a message key is the
	// text itself.
	public static string Message(Dictionary<string, List<string>> message, string key)
	{
		if (string.IsNullOrEmpty(key))
			return string.Empty;
		if (message != null && message.ContainsKey(key) && message[key].Count > 0)
			return message[key][0];
		return key;
	}
}
