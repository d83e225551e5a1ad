namespace GameTests;

using System;
using UnityEngine;
using Xunit;
using static SceneBuilder;

public class OfferTests : GameRun
{
	readonly HF_UIMapController map;
	HF_Profile Profile { get { return HF_ProfileController.Instance.CurrentProfile; } }

	public OfferTests()
	{
		map = BootToHawaii();
	}

	[Fact]
	public void APacksBuyWindowOpensAtItsTriggerOnceAndTheStoreRefuses()
	{
		bool failed = false;
		HF_InAppsController.Instance.OnPurchaseFail += product => failed = true;
		map.CurrentLevel = 1;
		Assert.False(HF_UIBuyManager.Instance.TryShowBuyWindow());
		map.CurrentLevel = 2;
		Assert.True(HF_UIBuyManager.Instance.TryShowBuyWindow());
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.UnlockPopUp, Screen);
		Assert.Equal("Buy America", Shown("UnlockPopUp/UnlockPopUp/btn_ok/Text_america"));
		Assert.True(HF_UIController.Instance.transform.Find("UnlockPopUp/UnlockPopUp/PackAmerica_proposal").gameObject.activeSelf);
		Assert.False(Profile.offerTriggers["BUY_AMERICA_1"]);

		Do("click UnlockPopUp/btn_ok");
		Assert.True(failed);
		Assert.False(map.packs[1].isBought);
		Assert.False(HF_UIBuyManager.Instance.TryShowBuyWindow());
	}

	[Fact]
	public void TheFreeVersionsDemoWallHoldsAtLevelsThirteenAndFourteen()
	{
		map.CurrentLevel = 12;
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
		map.CurrentLevel = 13;
		Assert.False(HF_GameController.Instance.CheckSocialOffers());
		Engine.Run(Program.Settle);
		Assert.True(HF_UIController.Instance.transform.Find("UnlockPopUp/UnlockPopUp/PackAmerica_proposal_prefinal").gameObject.activeSelf);

		PlayerPrefs.SetInt("freeLevelIsSubscribed", 1);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
		map.CurrentLevel = 14;
		Assert.False(HF_GameController.Instance.CheckSocialOffers());
		PlayerPrefs.SetInt("freeLevelIsInstalled", 1);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());

		Store.AppStore.PayNextPurchase("packamerica");
		Do("click AmericaBtn");
		PlayerPrefs.SetInt("freeLevelIsInstalled", 0);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
	}

	[Fact]
	public void AnOfferRunsSeventyTwoHoursAndThenExpires()
	{
		HF_UIController.Instance.StartOfferEvent(0);
		Assert.True(Profile.GetOfferUnlocked(0));
		Assert.Equal(HF_UIScreenState.UnlockPopUp, Screen);
		TimeSpan left = HF_UIController.Instance.GetOfferTimeLeft("Africa") - DateTime.Now;
		Assert.InRange(left.TotalHours, 71.99, 72);

		GameObject offer = Obj("OfferAfrica", (Transform)null);
		GameObject timerGo = null;
		Engine.Build(() =>
		{
			timerGo = Obj("Timer", Obj("Panel", offer), typeof(HF_UIOfferTimer));
			Set(timerGo.GetComponent<HF_UIOfferTimer>(), "offerName", "Africa");
			Set(timerGo.GetComponent<HF_UIOfferTimer>(), "label", Text("Label", timerGo).gameObject.AddComponent<HF_UILabel>());
			Set(timerGo.GetComponent<HF_UIOfferTimer>(), "secondsLabel", Text("Seconds", timerGo).gameObject.AddComponent<HF_UILabel>());
		});
		Engine.Frame();
		Assert.Equal("71:59:", timerGo.transform.Find("Label").GetComponent<tk2dTextMesh>().text);

		Profile.AfricaOfferStartDate = DateTime.Now.AddHours(-73);
		timerGo.SetActive(false);
		timerGo.SetActive(true);
		Assert.False(Profile.GetOfferUnlocked(0));
		Assert.False(offer.activeSelf);
	}

	[Fact]
	public void TheSdksOfferExpiresOnRealTime()
	{
		int expired = 0;
		AdSystemBridge.instance.OnOfferExpired += () => expired++;
		AdSystemBridge.instance.OnOffersUpdate(7, (int)BridgeOfferType.Hummer, 1, "data");
		Assert.True(AdSystemBridge.instance.currentOffer.active);
		Time.timeScale = 0;
		Engine.Run(59);
		Assert.Equal(0, expired);
		Engine.Run(2);
		Assert.Equal(1, expired);
		Assert.False(AdSystemBridge.instance.currentOffer.active);
		AdSystemBridge.instance.OnOffersExpired();
		Assert.Equal(1, expired);
	}

	[Fact]
	public void TheFreeLevelButtonOpensTheSubscribePopUpWithoutAnInterstitial()
	{
		GameObject holder = HF_UIController.Instance.transform.Find("WorldMapPopUp").gameObject;
		HF_UIFreeLevelButton free = null;
		Engine.Build(() =>
		{
			free = Obj("FreeLevel", holder, typeof(HF_UIFreeLevelButton)).GetComponent<HF_UIFreeLevelButton>();
			free.FreeLevelButton = Button("btn_freelevel", free.gameObject, null);
		});
		Engine.Run(0.1f);
		map.CurrentLevel = 13;
		Do("click btn_freelevel");
		Assert.Equal(HF_UIScreenState.SubscribePopUp, Screen);
	}

	[Fact]
	public void AnOfferTriggerFiresOnceAtItsLevelAndThenWaitsFifteenLevels()
	{
		map.CurrentLocation = 1;
		map.CurrentLevel = 4;
		Assert.False(HF_OfferTriggerManager.Instance.CanBeTriggered());
		map.CurrentLevel = 5;
		Assert.True(HF_OfferTriggerManager.Instance.CanBeTriggered());

		HF_OfferTriggerManager.Instance.TryTurnTrigger();
		Engine.Run(Program.Settle);
		Assert.Contains("0-1-5", Profile.TriggerList);
		Assert.True(Profile.GetOfferUnlocked(0) || Profile.GetOfferUnlocked(1));
		Assert.Equal(15, Profile.OfferShowLevelDelay);
		Assert.Equal(HF_UIScreenState.UnlockPopUp, Screen);
		Assert.False(HF_OfferTriggerManager.Instance.CanBeTriggered());

		HF_OfferTriggerManager.Instance.TryTurnTrigger();
		Assert.Equal(14, Profile.OfferShowLevelDelay);
	}
}
