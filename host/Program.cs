// The start: does the engine's part and no more. It registers the boot scenes, loads the first one
// and runs the frame loop; typed commands on standard input stand in for mouse and keyboard.
using System;
using UnityEngine;

public static class Program
{
	/// <summary>Seconds of frames run after the start and after each command.</summary>
	public const float Settle = 1f;

	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadFirstScene(Scenes.First);
		Engine.Run(Settle);
		var commands = new Commands(Console.Out);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			commands.Run(line);
			Engine.Run(Settle);
		}
		Engine.Quit();
		return 0;
	}
}
