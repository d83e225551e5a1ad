/*
 * Plays a two-line Hawaii cutscene, built as its own scene at test time, from the world map: the
 * game controller loads it for pack 0, location 0 and gets a callback when it ends, and the tests
 * read the label's text and colour as time runs and buttons are clicked.
 */
namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class CutsceneTests : GameRun
{
	bool ended;

	public CutsceneTests()
	{
		BootToHawaii();
		// The cutscene is a scene of its own, not written: a root tagged Cutscene with the script.
		Engine.RegisterScene("HawaiiCutscene", () =>
		{
			GameObject root = Obj("HawaiiCutscene", (Transform)null, typeof(HF_UICutScene));
			root.tag = "Cutscene";
			var cutscene = root.GetComponent<HF_UICutScene>();
			Set(cutscene, "_label", Text("Label", root));
			Set(cutscene, "_skipBtn", Button("btn_skipall", root, null));
			Set(cutscene, "_nextStepBtn", Button("btn_next", root, null));
			Set(cutscene, "_phrases", new[]
			{
				new HF_CutSceneText { Character = HF_CutsceneCharacters.Characters.Emily, LanguageId = "cs_hawaii_1" },
				new HF_CutSceneText { Character = HF_CutsceneCharacters.Characters.Dad, LanguageId = "cs_hawaii_2" }
			});
		});
		// The callback sets ended, so the tests can tell the cutscene finished; 0.06 s of run lets
		// the first letters appear.
		HF_GameController.Instance.LoadCutscene("HawaiiCutscene", 0, 0, () => ended = true);
		Engine.Run(0.06f);
	}

	static tk2dTextMesh Label
	{
		get { return GameObject.Find("HawaiiCutscene/Label").GetComponent<tk2dTextMesh>(); }
	}

	[Fact]
	public void LinesAppearLetterByLetterInTheSpeakersColourAndNextEndsTheCutscene()
	{
		Assert.True(HF_GameController.Instance.isCutscenePlaying);
		Assert.True(HF_ProfileController.Instance.CurrentProfile.IsCutscenePlayed(0, 0));
		// After 0.06 s only one to three letters of the first line are shown, and they must be its
		// start.
		Assert.InRange(Label.text.Length, 1, 3);
		Assert.StartsWith(Label.text, "Welcome aboard!");
		// Emily's lines are pink, and the second line, from Dad, must be blue.
		Assert.Equal(new Color(1f, 0.6f, 0.8f), Label.color);
		Engine.Run(0.5f);
		Assert.Equal("Welcome aboard!", Label.text);

		Do("click btn_next");
		Assert.Equal("Have a good flight.", Label.text);
		Assert.Equal(new Color(0.5f, 0.7f, 1f), Label.color);
		Do("click btn_next");
		Assert.True(ended);
		Assert.False(HF_GameController.Instance.isCutscenePlaying);
		Assert.Null(GameObject.Find("HawaiiCutscene"));
		Assert.True(HF_UIController.Instance.transform.Find("WorldMapPopUp").gameObject.activeSelf);
	}

	[Fact]
	public void APhraseMovesOnByItselfAndSkipAllEndsAtOnce()
	{
		// Without clicks, 6.6 s is enough for the first phrase to finish and the second to begin.
		Engine.Run(6.6f);
		Assert.StartsWith("Have a good flight.", Label.text);
		Do("click btn_skipall");
		Assert.True(ended);
		Assert.Null(GameObject.Find("HawaiiCutscene"));
	}
}
