// The start: the two boot scenes, built as the engine would read them from the scene files, which
// are not written. Only the objects that the boot and menu jobs reach, with the inspector fields
// those jobs read.
using UnityEngine;

public static class Scenes
{
	public const string First = "Start";
	public const string Startup = "_Startup";

	public static void Register()
	{
		Engine.RegisterScene(First, BuildFirst);
		Engine.RegisterScene(Startup, BuildStartup);
	}

	static void BuildFirst()
	{
		new GameObject("LoadStartUp", typeof(LoadStartUp));
	}

	static void BuildStartup()
	{
	}
}
