// The start's typed commands, one a line, standing in for mouse and keyboard:
//   key KEYCODE    press a key for one frame        wait SECONDS   run frames
//   show           print the loaded scene
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string argument = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
				Engine.Frame();
				break;
			case "wait":
				Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
				break;
			case "show":
				output.WriteLine("scene: " + Application.loadedLevelName);
				break;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
	}
}
