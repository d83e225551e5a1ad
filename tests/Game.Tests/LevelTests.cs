/*
 * Checks starting and scoring a level on a booted game with one profile: the level file read
 * during loading, the start popup, the level timer, the level tool's combined items, target and
 * star checks on the points, and when the relax offer appears.
 */
namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class LevelTests : GameRun
{
	public LevelTests()
	{
		Boot();
		CreateProfile("Anna");
	}

	[Fact]
	public void TheLevelFileIsReadOnceTheLoadingScreenCoversTheView()
	{
		Do("click btn_play");
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 1");
		// 0.2 s is enough for the loading screen to cover the view and the level to be read: its
		// targets, three passengers and orders such as chair 21 asking for lemonade second.
		Engine.Run(0.2f);

		HF_Level level = HF_LevelController.Instance.Level;
		Assert.Equal(100, level.Target);
		Assert.Equal(160, level.StarTarget);
		Assert.Equal(3, level.Passengers.Length);
		Assert.Equal(21, level.Orders[2].ChairId);
		Assert.Equal("lemonade", level.Orders[2].Order2);
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
		Assert.Equal(HF_UIScreenState.HUD, Screen);

		// Starting another level while one runs must be ignored, leaving Level 1 as the current
		// level.
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 2");
		Assert.Equal("Level 1", HF_GameController.Instance.CurrentLevelName);
	}

	[Fact]
	public void TheStartPopUpShowsTheTargetsThenOrdersAndTheTimerBegin()
	{
		Do("click btn_play", "click HawaiiBtn");
		HF_ProfileController.Instance.CurrentProfile.IsFirstLaunchOfFirstLevel = false;
		LocationRig.Register();
		HF_GameController.Instance.StartLevel("HawaiiLocation", "Level 1");
		Engine.Run(1.5f);

		Assert.Equal(HF_UIScreenState.HUD, Screen);
		Assert.Equal("Flight 1", Shown("HUD/LevelStartPopUp/LevelName"));
		Assert.Equal("100", Shown("HUD/LevelStartPopUp/Goal"));
		Assert.Equal("160", Shown("HUD/LevelStartPopUp/StarGoal"));
		Assert.Equal("3", Shown("HUD/OrdersLeft"));
		// The location object must be the first child of the game's root.
		Assert.Same(HF_GameController.Instance.Game.transform.GetChild(0).gameObject, GameObject.Find("HawaiiLocation"));
		Assert.False(HF_UILevelTimer.Instance.IsDisabled());
		// The last order comes at 1.6 s, but the orders of a level take at least ten seconds.
		Assert.Equal(10f + 5f + 10f + 0.6f * (LocationRig.ColaPrice + LocationRig.LemonadePrice), HF_LevelController.Instance.LevelTime, 3);
		Assert.Equal(GameState.Game, HF_GameController.Instance.State);
	}

	static HF_Level FirstLevel()
	{
		return HF_Level.LoadFromText(((TextAsset)Resources.Load("Levels/Hawaii/Level 1")).text);
	}

	[Fact]
	public void TheLevelToolPutsAnAdditionalItemBesideItsParent()
	{
		// An item with a parent sandwich and IsParent false must end up in an order joined to its
		// parent as sandwich+cheese.
		var tool = new GameObject("LevelTool").AddComponent<Dota100>();
		var level = new Lvl { SharedLevel = FirstLevel() };
		level.Items.Add(new Item { Id = "sandwich", Count = 3 });
		level.Items.Add(new Item { Id = "cheese", ParentId = "sandwich", Count = 1, IsParent = false, bannedItem = "" });
		tool.Levels = new[] { level };
		tool.EditorStart();
		Assert.Contains(level.SharedLevel.Orders, o => o.Order1 == "sandwich+cheese" || o.Order2 == "sandwich+cheese");
	}

	[Fact]
	public void PointsReachTheTargetThenTheStarAndFillTheBar()
	{
		HF_LevelController levels = HF_LevelController.Instance;
		levels.Level = FirstLevel();
		// 99 is below the target of 100; 130 passes it but not the star target of 160, sets the
		// bar to 0.84 and shows 130 in the HUD.
		levels.Points = 99;
		Assert.False(levels.IsTargetReached());
		levels.Points = 130;
		Assert.True(levels.IsTargetReached());
		Assert.False(levels.IsStarTargetReached());
		Assert.Equal(0.84f, HF_UIController.Instance.transform.Find("HUD/TargetBar").GetComponent<tk2dUIProgressBar>().Value, 3);
		Assert.Equal("130", Shown("HUD/Points"));
		levels.Points = 160;
		Assert.True(levels.IsStarTargetReached());
		// Negative points are kept at zero.
		levels.Points = -5;
		Assert.Equal(0, levels.Points);
	}

	[Fact]
	public void TheRelaxOfferComesAfterTheThirdLostLevelOncePerProfile()
	{
		// Two losses in a row offer nothing; the third brings the relax question, and Yes switches
		// the profile to easy mode.
		HF_GameController.Instance.LosingInRow = 2;
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);

		HF_GameController.Instance.LosingInRow = 3;
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.YesNoPopUp, Screen);
		Assert.Equal("Switch to relax mode?", Shown("YesNoPopUp/Message"));
		Do("click YesNoPopUp/btn_yes");
		Assert.True(HF_ProfileController.Instance.CurrentProfile.easyMode);

		// Even after easy mode is switched off and the losing run starts over, a third loss must
		// not offer relax again for this profile.
		HF_ProfileController.Instance.CurrentProfile.easyMode = false;
		HF_GameController.Instance.LosingInRow = 0;
		HF_GameController.Instance.LosingInRow = 3;
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.MainMenu, Screen);
	}
}
