/*
 * Checks the tutorials on the world map and the upgrades screen: which hint is active as the
 * player taps the pack and zooms out, a hint hidden without fading leaving another hint's fade
 * running, and the upgrades tutorial going from window to hint and ending at the first purchase.
 * The constructor boots the game and creates Anna before each test, so the tutorials start
 * unplayed.
 */
namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class TutorialTests : GameRun
{
	public TutorialTests()
	{
		Boot();
		CreateProfile("Anna");
	}

	[Fact]
	public void TheMapTutorialPointsAtThePackThenBackAtTheMap()
	{
		HF_UIMapController map = Map;
		// The hints are looked up before the map opens, so the same objects are checked in each
		// state.
		GameObject hint1 = map.transform.Find("_tutorial/Hint1").gameObject, hint2 = map.transform.Find("_tutorial/Hint2").gameObject;
		Do("click btn_play");
		Assert.True(hint1.activeInHierarchy);
		Assert.Equal("Tap Hawaii to start your first flights.", Shown("WorldMapPopUp/_tutorial/Hint1/Text"));
		Assert.False(hint2.activeSelf);

		Do("click HawaiiBtn");
		Assert.False(hint1.activeSelf);
		Assert.True(hint2.activeSelf);
		Do("click btn_zoomout");
		Assert.True(hint1.activeSelf);
		Assert.False(hint2.activeSelf);

		// Once the first cutscene is marked as played, the whole _tutorial object must stay hidden
		// when the map opens again.
		HF_ProfileController.Instance.CurrentProfile.CutscenePlayed(0, 0, true);
		Do("click btn_mainmenu", "click btn_play");
		Assert.False(map.transform.Find("_tutorial").gameObject.activeSelf);
	}

	[Fact]
	public void HidingAHintThatNeverFadedLeavesAnotherHintsFadeRunning()
	{
		Do("click btn_play");
		GameObject hint1 = Map.transform.Find("_tutorial/Hint1").gameObject, hint2 = Map.transform.Find("_tutorial/Hint2").gameObject;
		// Hint1 starts its fade while Hint2 is turned on and off without fading; the shared static
		// animating flag must stay set and no NullReferenceException may be logged.
		hint1.GetComponent<HF_TutorialCloud>().StartWindowAnimation(hint1);
		hint2.SetActive(true);
		hint2.SetActive(false);
		Assert.True(HF_TutorialCloud.animating);
		Assert.DoesNotContain("NullReferenceException", console.ToString());
	}

	[Fact]
	public void TheUpgradesTutorialShowsItsWindowThenItsHintAndEndsAtTheFirstPurchase()
	{
		GameObject window = null, hint = null;
		Engine.Build(() =>
		{
			// The tutorial is built under the UI controller, and its private window, hint and
			// ok-button fields are filled by name.
			GameObject tutorial = Obj("UpgradesTutorial", HF_UIController.Instance.gameObject, typeof(HF_TutorialInUpgradesPopUp));
			window = WorldMap.Hint("Window", tutorial, "btn_ok");
			hint = WorldMap.Hint("Hint", tutorial, "btn_back");
			Set(tutorial.GetComponent<HF_TutorialInUpgradesPopUp>(), "_window", window);
			Set(tutorial.GetComponent<HF_TutorialInUpgradesPopUp>(), "_hint", hint);
			Set(tutorial.GetComponent<HF_TutorialInUpgradesPopUp>(), "_btnWindowOk", Button("btn_tutorial_ok", window, null));
		});
		Engine.Run(Program.Settle);
		Assert.True(window.activeSelf);
		Assert.False(hint.activeSelf);
		// While the tutorial window is shown, back keys are blocked.
		Assert.False(HF_UIController.Instance.AllowBackKeys);

		Do("click btn_tutorial_ok");
		Assert.False(window.activeSelf);
		Assert.True(hint.activeSelf);

		Do("click btn_play");
		// A panel from UpgradeTests supplies btn_buy; a balance of 100 equals its first price, so
		// the purchase succeeds, the tutorial instance is gone and both key flags are enabled
		// again.
		UpgradeTests.BuildPanel();
		HF_ProfileController.Instance.AddToBalance(100);
		Do("click btn_buy");
		Assert.Null(HF_TutorialInUpgradesPopUp.Instance);
		Assert.True(HF_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade);
		Assert.True(HF_UIController.Instance.AllowBackKeys);
		Assert.True(HF_UIController.Instance.AllowKeyUsing);
	}
}
