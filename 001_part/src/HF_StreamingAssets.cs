using UnityEngine;

/// <summary>
/// Paths of the files in StreamingAssets. On Android they lie inside the package and are read only
/// through WWW, with a jar:file URL.
/// </summary>
public static class HF_StreamingAssets
{
    /// <summary>
    /// The file folder/name.extension, as a URL for WWW or as a plain path; with folderOnly, the
    /// folder itself, ending in '/'.
    /// </summary>
    public static string GetPath(string folder, string name, string extension, bool forWWW = true, bool folderOnly = false)
    {
        string file = folder + "/" + (folderOnly ? string.Empty : name + "." + extension);
        if (!forWWW)
            return Application.streamingAssetsPath + "/" + file;
        if (Application.platform == RuntimePlatform.Android)
            return "jar:file://" + Application.dataPath + "!/assets/" + file;
        return "file://" + Application.streamingAssetsPath + "/" + file;
    }

    /// <summary>
    /// The image at a WWW URL, or null when it can't be read.
    /// </summary>
    public static Texture2D TryLoadTexture(string url)
    {
        WWW www = new WWW(url);
        while (!www.isDone) { }
        if (!string.IsNullOrEmpty(www.error))
            return null;
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(www.bytes) ? texture : null;
    }
}
