using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The characters the game's fonts can show, read from Resources/Config/chars.
/// </summary>
public static class HF_Chars
{
    private static readonly HashSet<char> chars = new HashSet<char>();

    public static void ParseCharsFile()
    {
        chars.Clear();
        TextAsset file = Resources.Load("Config/chars") as TextAsset;
        if (file == null)
            return;
        foreach (char c in file.text)
            if (!char.IsControl(c))
                chars.Add(c);
    }
}
