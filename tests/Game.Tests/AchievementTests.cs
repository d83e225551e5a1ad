/*
 * Checks achievements against a freshly booted game with one profile: progress added in code must
 * show in the open list, reaching a goal must pop up once and enter the history, progress must
 * stop at the goal, and each profile must keep its own progress across switching and a restart.
 */
namespace GameTests;

using System;
using Xunit;

public class AchievementTests : GameRun
{
	public AchievementTests()
	{
		Boot();
		CreateProfile("Anna");
	}

	static HF_Achievement Achievement(HF_AchievementsController.AchievementIDs id)
	{
		return Array.Find(HF_AchievementsController.Instance.achievements, a => a.ID == id);
	}

	static HF_Achievement First { get { return Achievement(HF_AchievementsController.AchievementIDs.FirstPassenger); } }
	static HF_Achievement Fifty { get { return Achievement(HF_AchievementsController.AchievementIDs.FiftyPassengers); } }

	[Fact]
	public void ProgressShowsInTheListAndReachingTheGoalPopsUp()
	{
		Do("click btn_achievements");
		// The list is already open, so the description must follow the new progress without being
		// reopened.
		Fifty.Progress += 12;
		Assert.Equal("Serve 50 passengers: 12/50", Shown("AchievementsPopUp/FiftyPassengers/_desc"));

		First.Progress += 1;
		Assert.True(First.IsAchieved);
		Assert.True(HF_UIController.Instance.transform.Find("_AchievementPopUp/Visual").gameObject.activeSelf);
		Assert.Equal("Serve your first passenger", Shown("_AchievementPopUp/Visual/_desc"));
		Assert.Contains(First, HF_AchievementsController.Instance.History);

		// A second step past the goal of 1 must leave progress at 1 and add no second history
		// entry; setting 60 on a goal of 50 likewise stops at 50.
		First.Progress += 1;
		Assert.Equal(1f, First.Progress);
		Assert.Single(HF_AchievementsController.Instance.History);
		Fifty.Progress = 60;
		Assert.Equal(50f, Fifty.Progress);
		Assert.True(Fifty.IsAchieved);
	}

	[Fact]
	public void EachProfileKeepsItsOwnAchievements()
	{
		Fifty.Progress = 7;
		Do("click btn_profile", "click btn_profile2");
		CreateProfile("Ben");
		Assert.Equal(0f, Fifty.Progress);
		Fifty.Progress = 3;

		Do("click btn_profile", "click btn_profile1");
		Assert.Equal(7f, Fifty.Progress);

		// Progress 7 on the first profile must survive a full restart, not only switching
		// profiles, so it is saved and reloaded.
		Restart();
		Assert.Equal(7f, Fifty.Progress);
		Do("click btn_achievements");
		Assert.Equal("Serve 50 passengers: 7/50", Shown("AchievementsPopUp/FiftyPassengers/_desc"));
	}
}
