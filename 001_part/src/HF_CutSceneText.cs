/*
 * Serializable data for one cutscene line: a text looked up by localization key, a display time,
 * an optional voice clip and a colour chosen by speaking character. The text is then handed out
 * one character at a time for a typewriter effect.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_CutSceneText
{
    public HF_CutsceneCharacters.Characters Character;

    public string LanguageId;

    public float Duration = 6.0f;

    public AudioClip Sound;

    public Color defaultColor = Color.white;

    string _allText;

    int currLetterIndex;

    ~HF_CutSceneText()
    {
        Sound = null;
    }

    public void Init()
    {
        // Init must run before the other methods; until then the text is null.
        _allText = HF_LocalizationController.Get(LanguageId);
        _allText = _allText.Replace(HF_Constants.NewLineSymbol, Environment.NewLine);
    }

    public string GetPhrase()
    {
        return _allText;
    }


    public Color GetColor()
    {
        Color color = defaultColor;
        foreach(var characterColor in HF_CutsceneCharacters.Instance.characterColors)
        {
            if(characterColor.character == this.Character)
            {
                color = characterColor.color;
                break;
            }
        }
        return color;
    }

    public string GetNextLetter()
    {
        string nextLetter = _allText[currLetterIndex].ToString();

        currLetterIndex++;
        if(currLetterIndex >= _allText.Length)
        {
            // The caller strips this marker and stops asking for letters.
            nextLetter += "/last";
        }
        return nextLetter;
    }
}
