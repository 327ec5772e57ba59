// The host's part: boots the game's first scene and runs the engine stand-in's frame loop.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("The game's start is not joined yet.");
		return 0;
	}
}
