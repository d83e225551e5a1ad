// Stand-in for the Unity engine (UnityEngine): the application's paths on this machine, scene
// loading by the names the start registers (Engine.RegisterScene), quitting and opening URLs.
// persistentDataPath is the folder named by the environment variable GAME_DATA_PATH, or
// ~/.local/share/HF_Game; dataPath is the folder the program runs from, where Resources/ and
// StreamingAssets/ are copied.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>This machine's language, as a device reports its own.</summary>
		public static SystemLanguage systemLanguage = MachineLanguage();
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		/// <summary>Set by Quit: the start ends its frame loop.</summary>
		public static bool quitRequested { get; private set; }
		/// <summary>The last URL asked for: this machine opens none.</summary>
		public static string lastOpenedURL { get; private set; }

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "HF_Game");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name)
		{
			if (!Engine.HasScene(name)) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.RequestLoad(name, false, null);
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadAsync(Engine.SceneName(index) ?? index.ToString(), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Engine.HasScene(name); }

		static AsyncOperation LoadAsync(string name, bool additive)
		{
			var operation = new AsyncOperation();
			if (Engine.HasScene(name)) Engine.RequestLoad(name, additive, operation);
			else
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				operation.isDone = true;
			}
			return operation;
		}

		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>The language of this machine's culture; Unknown where the engine names none.</summary>
		static SystemLanguage MachineLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
			return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
		}

		internal static void Reset()
		{
			quitRequested = false;
			lastOpenedURL = null;
			systemLanguage = MachineLanguage();
			loadedLevel = -1;
			loadedLevelName = "";
		}
	}
}
