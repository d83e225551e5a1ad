// Stand-in for the Unity engine (UnityEngine): WWW reads local files only, at once: file:// paths,
// plain paths, and Android's jar:file://…!/assets/… paths, which are read from StreamingAssets/.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		/// <summary>
		/// The file is read in full within the constructor, whereas Unity's WWW downloads in the
		/// background until isDone turns true.
		/// </summary>
		public WWW(string url)
		{
			string path = LocalPath(url);
			if (path != null && File.Exists(path)) bytes = File.ReadAllBytes(path);
			else
			{
				bytes = new byte[0];
				error = "Couldn't open file " + (path ?? url);
			}
		}

		static string LocalPath(string url)
		{
			int assets = url.IndexOf("!/assets/", StringComparison.Ordinal);
			if (url.StartsWith("jar:") && assets >= 0)
				return Path.Combine(Application.streamingAssetsPath, url.Substring(assets + "!/assets/".Length));
			if (url.StartsWith("file://")) return url.Substring("file://".Length);
			if (url.Contains("://")) return null;
			return url;
		}

		public Texture2D texture
		{
			// A blank 1×1 texture comes back every time, while Unity decodes the downloaded bytes
			// into an image.
			get { return new Texture2D(1, 1); }
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public void Dispose() { }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}
}
