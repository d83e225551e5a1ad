// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a file (playerprefs.txt) in
// the persistent data folder, a "key<TAB>value" line each.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Read()
		{
			var values = new Dictionary<string, string>();
			if (!File.Exists(FilePath)) return values;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
			return values;
		}

		static void Write(Dictionary<string, string> values)
		{
			File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Read().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}
		/// <summary>
		/// Each call rewrites the whole file at once, while Unity keeps the values in memory until
		/// PlayerPrefs.Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> values = Read();
			values[key] = value.ToString();
			Write(values);
		}
	}
}
