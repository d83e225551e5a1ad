/*
 * Holds a serialized table pairing each cutscene character with a color, white by default. The
 * table is reached through the static Instance, which is set by the most recently awakened
 * component.
 */
using UnityEngine;

public class HF_CutsceneCharacters: MonoBehaviour {
    public enum Characters {
        Emily,
        Dad,
        MrRomero,
        MrWilliams,
        MrHaugen,
        Ivan,
        MrBruno,
        Riko,
        MrJackson
    }

    public static HF_CutsceneCharacters Instance;

    public HF_CutsceneCharacterColor[] characterColors;

    private void Awake()
    {
        Instance = this;
    }
}

[System.Serializable]
public class HF_CutsceneCharacterColor
{
    public HF_CutsceneCharacters.Characters character;
    public Color color = Color.white;
}
