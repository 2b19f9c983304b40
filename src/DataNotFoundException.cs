using System;

/// <summary>
/// A static data table lacks an entry that the game needs; the message names what is missing.
/// </summary>
public class DataNotFoundException : Exception
{
	public DataNotFoundException(string message) : base(message)
	{
	}
}
