/*
 * Drives the ad bridge and the prompts around it on a booted game with one profile: points
 * arriving from outside, the support mail link, subscribing without a connection and how often the
 * rate-me prompt appears.
 */
namespace GameTests;

using UnityEngine;
using Xunit;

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
		// Points of the kind points go to the balance, and a popup follows within two seconds; the
		// kind install adds nothing to the balance and only sets the freeLevelIsInstalled pref.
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
		// The body ends with the device id, whose # is percent-encoded as %23, followed by the
		// machine name.
		Assert.EndsWith("id-%23" + System.Environment.MachineName, Application.lastOpenedURL);
	}

	[Fact]
	public void SubscribingWithoutAConnectionTellsSoAndSavesNothing()
	{
		HF_UISubscribePopUp.Show();
		Engine.Run(Program.Settle);
		Do("click btn_subscribe");
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("No connection. Please try again later.", Shown("InfoPopUp/Message"));
		Assert.Equal(0, PlayerPrefs.GetInt("freeLevelIsSubscribed"));
	}

	static HF_UIRateMePopUp RateMe
	{
		get { return HF_UIController.Instance.transform.Find("_RateMePopUp").GetComponent<HF_UIRateMePopUp>(); }
	}

	static GameObject Prompt
	{
		get { return HF_UIController.Instance.transform.Find("_RateMePopUp/Visual").gameObject; }
	}

	[Fact]
	public void TheRateMePromptShowsAfterFiveLevelsAtMostThreeTimes()
	{
		int shown = 0;
		// Over forty completed levels, each dismissed with Later when the prompt shows, the prompt
		// must appear exactly three times and never before the fifth level.
		for (int level = 1; level <= 40; level++)
		{
			RateMe.IncLevelCompleted();
			if (Prompt.activeSelf)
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
		for (int level = 1; level <= 5; level++) RateMe.IncLevelCompleted();
		Do("click btn_rate");
		Assert.Equal("market://details?id=com.example.game", Application.lastOpenedURL);
		Assert.False(Prompt.activeSelf);
		// After rating, ten more levels, each with the focus regained, must never bring the prompt
		// back.
		for (int i = 0; i < 10; i++)
		{
			Engine.Focus(true);
			RateMe.IncLevelCompleted();
		}
		Assert.False(Prompt.activeSelf);
	}
}
