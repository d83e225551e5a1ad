/*
 * Plays the first Hawaii level to its end and checks the results screen, the pay-out, the saved
 * score and records, the unlocking of the next level and the buttons that lead on; most tests skip
 * play by setting served customers and points directly before ending the level.
 */
namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class LevelEndTests : GameRun
{
	readonly HF_UIMapController map;
	/// <summary>
	/// Reads the current profile anew on each use rather than keeping one.
	/// </summary>
	HF_Profile Profile { get { return HF_ProfileController.Instance.CurrentProfile; } }

	public LevelEndTests()
	{
		map = BootToHawaii();
	}

	/// <summary>The first level of Hawaii started and running.</summary>
	internal static void EnterLevel()
	{
		// Registers the location's scenes before starting the level; 1.5 s of run lets the loading
		// screen pass and the level begin.
		LocationRig.Register();
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 1");
		Engine.Run(1.5f);
	}

	/// <summary>The first level of Hawaii played to its end with the points given.</summary>
	void PlayLevel(int points)
	{
		EnterLevel();
		// Sets three served customers and the points directly, then ends the level as play would,
		// so the results depend only on these numbers.
		HF_LevelController.Instance.ServCustomers = 3;
		HF_LevelController.Instance.Points = points;
		HF_LevelController.Instance.LevelEnded();
		Engine.Run(Program.Settle);
	}

	[Fact]
	public void ServingEveryOrderEndsTheLevelWithItsResultsAndAchievements()
	{
		Profile.IsFirstLaunchOfFirstLevel = false;
		EnterLevel();
		// Chairs 11 and 12 each take one drink and chair 21 takes two; the last drink leaves the
		// HUD up, and the results screen comes only after the game has settled.
		Assert.True(PlayTests.Cloud(11).OnInteraction(LocationRig.TakeGlass("cola")));
		Engine.Run(1f);
		Assert.True(PlayTests.Cloud(12).OnInteraction(LocationRig.TakeGlass("lemonade")));
		Engine.Run(1f);
		HF_OrderCloud last = PlayTests.Cloud(21);
		Assert.True(last.OnInteraction(LocationRig.TakeGlass("cola")));
		Assert.True(last.OnInteraction(LocationRig.TakeGlass("lemonade")));
		Assert.Equal(HF_UIScreenState.HUD, Screen);

		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.LevelEnd, Screen);
		Assert.Equal("3", Shown("LevelEnd/ServedCustomers"));
		// The achievement won during the level shows on the results screen only after five more
		// seconds.
		Engine.Run(5f);
		Assert.Equal("Serve your first passenger", Shown("LevelEnd/Achievement1/_desc"));
	}

	[Fact]
	public void AReachedTargetPaysTheBalanceKeepsTheResultAndUnlocksTheNextLevel()
	{
		// Level 1 has a target of 100 and a star target of 160, so 130 passes, is paid into the
		// balance and kept as the score, and earns no star.
		PlayLevel(130);
		Assert.Equal(HF_UIScreenState.LevelEnd, Screen);
		Assert.Equal(130, Profile.Balance);
		Assert.Equal("Flight 1 passed", Shown("LevelEnd/FlightNumber"));
		Assert.Equal("3", Shown("LevelEnd/ServedCustomers"));
		Assert.True(HF_UIController.Instance.transform.Find("LevelEnd/HappyStew").gameObject.activeSelf);
		Assert.True(HF_UIController.Instance.transform.Find("LevelEnd/btn_continue").gameObject.activeSelf);
		Assert.Equal(130, Profile.GetScore(0, 0, 0));
		Assert.True(Profile.GetTarget(0, 0, 0));
		Assert.False(Profile.GetStarTarget(0, 0, 0));
		Assert.True(Profile.IsLevelUnlocked(0, 0, 1));
		Assert.Equal(0, HF_GameController.Instance.LosingInRow);
	}

	[Fact]
	public void TheStarTargetIsKeptAndRelaxModeMarksTheLevel()
	{
		Profile.easyMode = true;
		// 170 is at least 160, so the star is kept, and relax mode marks the level as relaxed.
		PlayLevel(170);
		Assert.True(Profile.GetStarTarget(0, 0, 0));
		Assert.True(Profile.GetRelaxed(0, 0, 0));
		Assert.True(HF_UIController.Instance.transform.Find("LevelEnd/VeryHappyStew").gameObject.activeSelf);
	}

	[Fact]
	public void APendingRelaxTutorialLeavesTheNextLevelToItsExit()
	{
		Profile.shouldShowRelaxTutorial = true;
		PlayLevel(130);
		// With the tutorial pending, passing must not unlock level 2 yet; StartTryUnlockNext then
		// unlocks it once the flags say the tutorial was shown.
		Assert.False(Profile.IsLevelUnlocked(0, 0, 1));
		// The tutorial's exit marks it shown, then unlocks.
		Profile.shouldShowRelaxTutorial = false;
		Profile.isRelaxTutorialShowed = true;
		HF_GameController.Instance.StartTryUnlockNext();
		Assert.True(Profile.IsLevelUnlocked(0, 0, 1));
	}

	[Fact]
	public void SkippingTheCountingOfTheResultsEndsTheirDelay()
	{
		PlayLevel(130);
		// Results are still being counted, so the delay holds until a click skips the counting.
		Assert.True(HF_UILevelEnd.Instance.ShouldDelay());
		Do("click LevelEnd/btn_menu");
		Assert.False(HF_UILevelEnd.Instance.ShouldDelay());
	}

	[Fact]
	public void ALevelOutOfTimeKeepsABetterLostCustomersRecord()
	{
		// A record of two lost customers is replaced when running out of time loses only one, the
		// one order still open.
		Profile.SetLostCustomers(0, 0, 0, 2);
		EnterLevel();
		Assert.NotNull(PlayTests.Cloud(11));
		HF_OrdersController.Instance.OutOfTime();
		Assert.Equal(1, Profile.GetLostCustomers(0, 0, 0));
	}

	[Fact]
	public void AMissedTargetCountsALossAndUnlocksNothing()
	{
		// 50 falls short of the target of 100: the points still go to the balance, but the score
		// is kept as -1, level 2 stays locked and one loss is counted.
		PlayLevel(50);
		Assert.Equal(50, Profile.Balance);
		Assert.Equal("Flight 1 failed", Shown("LevelEnd/FlightNumber"));
		Assert.False(HF_UIController.Instance.transform.Find("LevelEnd/btn_continue").gameObject.activeSelf);
		Assert.True(HF_UIController.Instance.transform.Find("LevelEnd/UnhappyStew").gameObject.activeSelf);
		Assert.Equal(-1, Profile.GetScore(0, 0, 0));
		Assert.False(Profile.IsLevelUnlocked(0, 0, 1));
		Assert.Equal(1, HF_GameController.Instance.LosingInRow);
	}

	[Fact]
	public void MenuReturnsToTheMapAndContinueStartsTheNextLevel()
	{
		PlayLevel(130);
		Do("click btn_menu");
		Assert.Equal(HF_UIScreenState.WorldMapPopUp, Screen);
		Assert.Equal(GameState.Menu, HF_GameController.Instance.State);

		// Marks the cutscene of pack 0, location 0 played before the second run, whose Continue
		// must start Level 2 straight away.
		Profile.CutscenePlayed(0, 0, true);
		PlayLevel(130);
		Do("click btn_continue");
		Assert.Equal("Level 2", HF_GameController.Instance.CurrentLevelName);
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
	}

	[Fact]
	public void RestartFromTheResultsReplaysTheLevel()
	{
		PlayLevel(130);
		Do("click LevelEnd/btn_restart");
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
		Assert.Equal(HF_UIScreenState.HUD, Screen);
		// Restarting from the results must start the level anew with no points.
		Assert.Equal(0, HF_LevelController.Instance.Points);
	}
}
