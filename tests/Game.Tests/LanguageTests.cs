/*
 * Checks localisation: choosing a language re-texts open screens and is saved to lang.conf for the
 * next start, the system language is taken only when a table for it exists, and missing words,
 * languages and sprite variants fall back without hanging.
 */
namespace GameTests;

using System.IO;
using UnityEngine;
using Xunit;

public class LanguageTests : GameRun
{
	[Fact]
	public void ChoosingALanguageRetextsTheScreensAndIsRemembered()
	{
		Boot();
		CreateProfile("Anna");
		Assert.Equal("Play", Shown("MainMenu/btn_play/Text"));
		// The English table is written to the temporary cache as langen.loc once the game has
		// booted.
		Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "langen.loc")));

		Do("click btn_settings", "click btn_lang");
		Assert.NotNull(GameObject.Find("Block 0/btn_EN"));
		Do("click btn_DE");
		Assert.Equal("Spielen", Shown("MainMenu/btn_play/Text"));
		Assert.Equal("Zurück", Shown("SettingsPopUp/Window/btn_back/Text"));
		Assert.Equal("de", File.ReadAllText(Path.Combine(dataFolder, "lang.conf")));

		Restart();
		Assert.Equal("Spielen", Shown("MainMenu/btn_play/Text"));
	}

	[Fact]
	public void TheSystemLanguageIsTakenOnlyWhenItHasATable()
	{
		Application.systemLanguage = SystemLanguage.German;
		Boot();
		Assert.Equal("Profil anlegen", Shown("AccountsPopUp/btn_profile1/Name"));

		// Deleting the data folder drops the German choice saved by the first boot, so the restart
		// takes the French system language afresh; with no French table it must be English.
		Directory.Delete(dataFolder, true);
		Application.systemLanguage = SystemLanguage.French;
		Restart();
		Assert.Equal("Create profile", Shown("AccountsPopUp/btn_profile1/Name"));
	}

	[Fact]
	public void MissingWordsAndLanguagesFallBack()
	{
		Boot();
		Assert.Equal(">no_such_word<", HF_LocalizationController.Get("no_such_word"));

		HF_LocalizationController.Instance.SetLanguage("fr");
		// With fr chosen, a word missing from it must still come out in English.
		Assert.Equal("Back", HF_LocalizationController.Get("btn_back"));

		// A picture with no language in its name and none in its collection is given up on.
		var shown = System.Threading.Tasks.Task.Run(() => Engine.Build(() =>
		{
			GameObject logo = SceneBuilder.Obj("Logo", (Transform)null, typeof(tk2dSprite));
			logo.GetComponent<tk2dSprite>().Collection = SceneBuilder.Obj("Atlas", (Transform)null, typeof(tk2dSpriteCollectionData)).GetComponent<tk2dSpriteCollectionData>();
			SceneBuilder.Set(logo.AddComponent<HH_LocalizableSprite>(), "_id", "logo");
		}));
		// The build runs on another task and must finish within five seconds, so a sprite that
		// finds no variant must not leave the build hanging.
		Assert.True(shown.Wait(5000));
	}
}
