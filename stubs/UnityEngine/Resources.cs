// Stand-in for the Unity engine (UnityEngine): Resources.Load reads the project's Resources/ folder:
// text as a TextAsset (the file with or without an ending), a sound file as an AudioClip; prefabs are
// not written, so a GameObject is found only where one was put in with Add.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text)
		{
			this.text = text;
		}
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> added = new Dictionary<string, Object>();

		/// <summary>Not the engine's: puts an object in at a path, as a prefab asset would be.</summary>
		public static void Add(string path, Object asset) { added[path] = asset; }
		internal static void Reset() { added.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (added.TryGetValue(path, out Object asset)) return type.IsInstanceOfType(asset) ? asset : null;
			string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(folder)) return null;
			string name = Path.GetFileName(path);
			string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name);
			if (file == null) return null;
			if (type == typeof(AudioClip) || type != typeof(TextAsset) && IsSound(file))
				return type.IsAssignableFrom(typeof(AudioClip)) ? new AudioClip { name = name } : null;
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset { name = name, text = File.ReadAllText(file).TrimStart('\uFEFF') };
		}

		static bool IsSound(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".wav" || ext == ".ogg" || ext == ".mp3";
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>Downloadable content packed for the engine; none can be read here.</summary>
	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path) { return null; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { isDone = true }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset;
	}
}
