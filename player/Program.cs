// The start: does the Unity player's part (scenes, frames) and reads typed commands, one a line, from standard input.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		var host = new Host(Console.Out);
		host.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!host.Command(line)) break;
	}
}
