namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class AchievementTests : GameRun
{
	readonly HF_Achievement first = Achievement(HF_AchievementsController.AchievementIDs.FirstPassenger, "ach_first_passenger", 1);
	readonly HF_Achievement fifty = Achievement(HF_AchievementsController.AchievementIDs.FiftyPassengers, "ach_fifty_passengers", 50);
	HF_UIAchievement row;
	GameObject popUpVisual;

	static HF_Achievement Achievement(HF_AchievementsController.AchievementIDs id, string description, float goal)
	{
		var achievement = ScriptableObject.CreateInstance<HF_Achievement>();
		achievement.ID = id;
		achievement.Description = description;
		achievement.Goal = goal;
		return achievement;
	}

	public AchievementTests()
	{
		Boot();
		CreateProfile("Anna");
		HF_AchievementsController.Instance.achievements = new[] { first, fifty };
		Engine.Build(() =>
		{
			GameObject popUp = Obj("AchievementPopUp", HF_UIController.Instance.gameObject, typeof(HF_UIAchievementPopUp), typeof(HF_Animations));
			popUpVisual = Hidden("Visual", popUp, typeof(HF_UIAchievement));
			Obj("_desc", popUpVisual, typeof(tk2dTextMesh), typeof(HF_UILabel));
			GameObject list = HF_UIController.Instance.transform.Find("AchievementsPopUp").gameObject;
			GameObject listRow = Obj("Row", list, typeof(HF_UIAchievement));
			Obj("_desc", listRow, typeof(tk2dTextMesh), typeof(HF_UILabel));
			row = listRow.GetComponent<HF_UIAchievement>();
		});
		Engine.Run(0.1f);
	}

	[Fact]
	public void ProgressShowsInTheListAndReachingTheGoalPopsUp()
	{
		Do("click btn_achievements");
		row.SetAchievement(fifty);
		fifty.Progress += 12;
		Assert.Equal("Serve 50 passengers: 12/50", row.transform.Find("_desc").GetComponent<tk2dTextMesh>().text);

		first.Progress += 1;
		Assert.True(first.IsAchieved);
		Assert.True(popUpVisual.activeSelf);
		Assert.Equal("Serve your first passenger", popUpVisual.transform.Find("_desc").GetComponent<tk2dTextMesh>().text);
		Assert.Contains(first, HF_AchievementsController.Instance.History);

		first.Progress += 1;
		Assert.Equal(1f, first.Progress);
		Assert.Single(HF_AchievementsController.Instance.History);
		fifty.Progress = 60;
		Assert.Equal(50f, fifty.Progress);
		Assert.True(fifty.IsAchieved);
	}

	[Fact]
	public void EachProfileKeepsItsOwnAchievements()
	{
		fifty.Progress = 7;
		Do("click btn_profile", "click btn_profile2");
		CreateProfile("Ben");
		Assert.Equal(0f, fifty.Progress);
		fifty.Progress = 3;

		Do("click btn_profile", "click btn_profile1");
		Assert.Equal(7f, fifty.Progress);
		WaitForSaves();
		HF_ProfileController.Instance.Save();

		Restart();
		HF_AchievementsController.Instance.achievements = new[] { fifty };
		HF_AchievementsController.Instance.LoadAchievements();
		Assert.Equal(7f, fifty.Progress);
	}
}
