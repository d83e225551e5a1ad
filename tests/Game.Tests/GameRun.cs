// Starts the game as the start does, on a fresh engine and a save folder of its own, and types the
// start's commands.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests;

using System;
using System.IO;
using System.Threading;
using UnityEngine;

public abstract class GameRun : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	/// <summary>What the game printed to the console (Debug.Log).</summary>
	protected readonly StringWriter console = new StringWriter();
	Commands commands;

	protected GameRun()
	{
		Console.SetOut(console);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
		StartEngine();
	}

	/// <summary>A new start of the program: a fresh engine, and the game's static state as a new
	/// process has it.</summary>
	void StartEngine()
	{
		Engine.Reset();
		// The tests read the English texts, whatever this machine's language.
		Application.systemLanguage = SystemLanguage.English;
		HF_UIAnimatingWindow.windows.Clear();
		HF_BlockAll.Activated = false;
		HF_DifficultyButton.GameModeChanged = false;
		Scenes.Register();
		commands = new Commands(output);
	}

	/// <summary>Loads the first scene and runs frames until the menu is up.</summary>
	protected void Boot()
	{
		Engine.LoadFirstScene(Scenes.First);
		Engine.Run(1.5f);
	}

	/// <summary>Quits, lets the saves finish, and starts the game again.</summary>
	protected void Restart()
	{
		Stop();
		StartEngine();
		Boot();
	}

	/// <summary>Quits and tears the objects down, as closing the program does, and lets the saves
	/// that this starts finish.</summary>
	void Stop()
	{
		Engine.Run(Program.Settle);
		Engine.Quit();
		Engine.Reset();
		WaitForSaves();
	}

	/// <summary>Profiles are saved on a thread of their own; a save asked for while one runs is
	/// dropped.</summary>
	protected static void WaitForSaves()
	{
		Thread.Sleep(300);
	}

	/// <summary>Types commands as the start reads them; returns what the last one printed.</summary>
	protected string Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			output.GetStringBuilder().Clear();
			commands.Run(line);
			Engine.Run(Program.Settle);
		}
		return output.ToString();
	}

	protected static HF_UIScreenState Screen
	{
		get { return HF_UIController.Instance.CurrentState; }
	}

	/// <summary>The text shown by the text mesh at that path under the UI.</summary>
	protected static string Shown(string path)
	{
		return HF_UIController.Instance.transform.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>The start's world map.</summary>
	protected static HF_UIMapController Map
	{
		get { return HF_UIController.Instance.transform.Find("WorldMapPopUp").GetComponent<HF_UIMapController>(); }
	}

	/// <summary>Boots, creates a profile and opens the world map's first pack, Hawaii.</summary>
	protected HF_UIMapController BootToHawaii()
	{
		Boot();
		CreateProfile("Anna");
		Do("click btn_play", "click HawaiiBtn");
		return Map;
	}

	protected void CreateProfile(string name)
	{
		Do("type NameInput " + name, "click btn_create");
	}

	public void Dispose()
	{
		Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}
}
