using System;

/// <summary>
/// The event shop was asked for outside the event's dates.
/// </summary>
public class NotEventDateException : Exception
{
	public NotEventDateException() : base("Not in the event date.")
	{
	}
}
