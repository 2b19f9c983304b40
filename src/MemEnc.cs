/*
 * Converts numbers to and from the UTF-8 bytes of their decimal text, so SetInt(42) gives the two
 * bytes of "42". Each getter returns 0 for a null array and throws on bytes that do not parse,
 * including an empty array. Parsing follows the current culture.
 */
using System;
using System.Text;

public static class MemEnc
{
	public static Byte[] SetInt(int val)
	{
		return Encoding.UTF8.GetBytes(val.ToString());
	}
	public static int GetInt(Byte[] val)
	{
		if (val == null)
			return 0;
		return Convert.ToInt32(Encoding.UTF8.GetString(val));
	}
	public static Byte[] SetFloat(float val)
	{
		return Encoding.UTF8.GetBytes(val.ToString());
	}
	public static float GetFloat(Byte[] val)
	{
		if (val == null)
			return 0;
		return Convert.ToSingle(Encoding.UTF8.GetString(val));
	}
	public static Byte[] SetDouble(double val)
	{
		return Encoding.UTF8.GetBytes(val.ToString());
	}
	public static double GetDouble(Byte[] val)
	{
		if (val == null)
			return 0;
		return Convert.ToDouble(Encoding.UTF8.GetString(val));
	}
}
