// Starts the game as the start does, on a fresh engine and a save folder of its own.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests;

using System;
using System.IO;
using UnityEngine;

public abstract class GameRun : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameRun()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
		Engine.Reset();
		Scenes.Register();
	}

	/// <summary>Loads the first scene and runs frames until the menu's scene has been loaded.</summary>
	protected void Boot()
	{
		Engine.LoadFirstScene(Scenes.First);
		Engine.Run(1f);
	}

	public void Dispose()
	{
		Engine.Quit();
		Engine.Reset();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}
}
