namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class AdBridgeTests : GameRun
{
	public AdBridgeTests()
	{
		Boot();
		CreateProfile("Anna");
	}

	[Fact]
	public void PointsArrivingAddToTheBalanceOrMarkTheFreeLevel()
	{
		Assert.True(AdSystemBridge.instance.OnPointsReceived("points", 40, 0));
		Assert.Equal(40, HF_ProfileController.Instance.CurrentProfile.Balance);
		Engine.Run(2f);
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("You received 40 coins!", Shown("InfoPopUp/Message"));
		Do("click InfoPopUp/btn_ok");

		AdSystemBridge.instance.OnPointsReceived("install", 1, 0);
		Assert.Equal(40, HF_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal(1, PlayerPrefs.GetInt("freeLevelIsInstalled"));
		Engine.Run(Program.Settle);
		Assert.Equal("Thank you for downloading!", Shown("InfoPopUp/Message"));
	}

	[Fact]
	public void SupportMailCarriesTheDeviceId()
	{
		AdSystemBridge.SendEmail("Hello there", "a b");
		Assert.StartsWith("mailto:subscribe@gamestudio.example?subject=Hello%20there&body=a%20b", Application.lastOpenedURL);
		Assert.EndsWith("id-%23" + System.Environment.MachineName, Application.lastOpenedURL);
	}

	[Fact]
	public void SubscribingWithoutAConnectionTellsSoAndSavesNothing()
	{
		GameObject popUp = HF_UIController.Instance.transform.Find("SubscribePopUp").gameObject;
		popUp.AddComponent<HF_UISubscribePopUp>().SubscribeButton = Button("btn_subscribe", popUp, null);
		HF_UISubscribePopUp.Show();
		Engine.Run(Program.Settle);
		Do("click btn_subscribe");
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("No connection. Please try again later.", Shown("InfoPopUp/Message"));
		Assert.Equal(0, PlayerPrefs.GetInt("freeLevelIsSubscribed"));
	}

	/// <summary>The rate-me pop-up: its prompt (child 0) with rate and later, and a thanks window.</summary>
	static HF_UIRateMePopUp BuildRateMe(out GameObject visual)
	{
		GameObject prompt = null;
		HF_UIRateMePopUp rate = null;
		Engine.Build(() =>
		{
			GameObject go = Obj("RateMePopUp", HF_UIController.Instance.gameObject, typeof(HF_UIRateMePopUp));
			prompt = Hidden("Visual", go);
			GameObject thanks = Hidden("ThanksPopUp", go);
			rate = go.GetComponent<HF_UIRateMePopUp>();
			Set(rate, "confirmButton", Button("btn_rate", prompt, null));
			Set(rate, "cancelButton", Button("btn_later", prompt, null));
			Set(rate, "okButton", Button("btn_ok", thanks, null));
		});
		Engine.Run(0.1f);
		visual = prompt;
		return rate;
	}

	[Fact]
	public void TheRateMePromptShowsAfterFiveLevelsAtMostThreeTimes()
	{
		HF_UIRateMePopUp rate = BuildRateMe(out GameObject visual);

		int shown = 0;
		for (int level = 1; level <= 40; level++)
		{
			rate.IncLevelCompleted();
			if (visual.activeSelf)
			{
				if (level < 5) Assert.Fail("shown after " + level + " levels");
				shown++;
				Do("click btn_later");
			}
			Engine.Focus(true);
		}
		Assert.Equal(3, shown);
	}

	[Fact]
	public void RatingOpensTheStorePageAndEndsThePrompts()
	{
		HF_UIRateMePopUp rate = BuildRateMe(out GameObject visual);
		for (int level = 1; level <= 5; level++) rate.IncLevelCompleted();
		Do("click btn_rate");
		Assert.Equal("market://details?id=com.example.game", Application.lastOpenedURL);
		Assert.False(visual.activeSelf);
		for (int i = 0; i < 10; i++)
		{
			Engine.Focus(true);
			rate.IncLevelCompleted();
		}
		Assert.False(visual.activeSelf);
	}
}
