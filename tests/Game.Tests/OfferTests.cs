/*
 * Checks the offers reached from the world map: the packs' buy window, the free version's demo
 * wall, the timed location offer with its prices, the offer from the ad SDK bridge and the
 * level-based offer triggers. The constructor keeps the map controller from BootToHawaii. Tests
 * move the map's current level or location, call the controller that decides, and let the UI
 * settle with Engine.Run(Program.Settle) before they read the screen. Profile dates, triggers and
 * delays are read and set directly.
 */
namespace GameTests;

using System;
using UnityEngine;
using Xunit;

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
		// No payment is queued in this test, so the buy below is expected to fail through this
		// event.
		HF_InAppsController.Instance.OnPurchaseFail += product => failed = true;
		map.CurrentLevel = 1;
		// At level 1 no buy window opens, and at level 2 one does.
		Assert.False(HF_UIBuyManager.Instance.TryShowBuyWindow());
		map.CurrentLevel = 2;
		Assert.True(HF_UIBuyManager.Instance.TryShowBuyWindow());
		Engine.Run(Program.Settle);
		Assert.Equal(HF_UIScreenState.UnlockPopUp, Screen);
		Assert.Equal("Buy America", Shown("UnlockPopUp/UnlockPopUp/btn_ok/Text_america"));
		Assert.True(HF_UIController.Instance.transform.Find("UnlockPopUp/UnlockPopUp/PackAmerica_proposal").gameObject.activeSelf);
		// Once the window has shown, the profile records the trigger key, and its value is false.
		Assert.False(Profile.offerTriggers["BUY_AMERICA_1"]);

		Do("click UnlockPopUp/btn_ok");
		Assert.True(failed);
		Assert.False(map.packs[1].isBought);
		// After the failed purchase the window does not open a second time.
		Assert.False(HF_UIBuyManager.Instance.TryShowBuyWindow());
	}

	[Fact]
	public void TheFreeVersionsDemoWallHoldsAtLevelsThirteenAndFourteen()
	{
		// At level 12 the check passes. At level 13 it holds and shows the pre-final America
		// proposal.
		map.CurrentLevel = 12;
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
		map.CurrentLevel = 13;
		Assert.False(HF_GameController.Instance.CheckSocialOffers());
		Engine.Run(Program.Settle);
		Assert.True(HF_UIController.Instance.transform.Find("UnlockPopUp/UnlockPopUp/PackAmerica_proposal_prefinal").gameObject.activeSelf);

		// The subscribed flag in PlayerPrefs lets level 13 through. Level 14 also needs the
		// installed flag.
		PlayerPrefs.SetInt("freeLevelIsSubscribed", 1);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
		map.CurrentLevel = 14;
		Assert.False(HF_GameController.Instance.CheckSocialOffers());
		PlayerPrefs.SetInt("freeLevelIsInstalled", 1);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());

		// Once the America pack is bought, clearing the installed flag no longer stops the check.
		Store.AppStore.PayNextPurchase("packamerica");
		Do("click AmericaBtn");
		PlayerPrefs.SetInt("freeLevelIsInstalled", 0);
		Assert.True(HF_GameController.Instance.CheckSocialOffers());
	}

	[Fact]
	public void AnOfferRunsSeventyTwoHoursAtItsPriceAndThenExpires()
	{
		// Offer 0 is the one the time-left lookup names "Africa".
		HF_UIController.Instance.StartOfferEvent(0);
		Assert.True(Profile.GetOfferUnlocked(0));
		Assert.Equal(HF_UIScreenState.UnlockPopUp, Screen);
		TimeSpan left = HF_UIController.Instance.GetOfferTimeLeft("Africa") - DateTime.Now;
		// The end time is 72 hours from the start. The lower bound allows for the time the test
		// itself takes.
		Assert.InRange(left.TotalHours, 71.99, 72);

		// The offer shows on the map once its creation effect (a prefab, not written) would end:
		// the next time the map opens.
		Engine.Run(Program.Settle);
		// Closing the popup and going to the main menu and back reopens the map, which is when the
		// offer appears.
		Do("click UnlockPopUp/btn_cancel", "click btn_zoomout", "click btn_mainmenu", "click btn_play");
		GameObject offer = map.transform.Find("Offer_Africa").gameObject;
		Assert.True(offer.activeSelf);
		Assert.Equal("71:59:", Shown("WorldMapPopUp/Offer_Africa/Panel/Timer/Label"));
		Assert.False(offer.transform.Find("Panel/Price").gameObject.activeSelf);
		Assert.Equal("$1.99", Shown("WorldMapPopUp/Offer_Africa/Panel/NewPrice"));
		Assert.Equal("$2.99", Shown("WorldMapPopUp/Offer_Africa/Panel/OldPrice"));

		// Moving the start date 73 hours back puts it past the 72-hour window, so reopening the
		// map expires and hides the offer.
		Profile.AfricaOfferStartDate = DateTime.Now.AddHours(-73);
		Do("click btn_mainmenu", "click btn_play");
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
		// With the time scale at 0, game time stands still. The offer still expires after the run
		// passes 59 seconds, by 61.
		Time.timeScale = 0;
		Engine.Run(59);
		Assert.Equal(0, expired);
		Engine.Run(2);
		Assert.Equal(1, expired);
		Assert.False(AdSystemBridge.instance.currentOffer.active);
		// A later expiry call from the SDK does not raise the event a second time.
		AdSystemBridge.instance.OnOffersExpired();
		Assert.Equal(1, expired);
	}

	[Fact]
	public void TheFreeLevelButtonOpensTheSubscribePopUpWithoutAnInterstitial()
	{
		map.CurrentLevel = 13;
		Do("click btn_freelevel");
		Assert.Equal(HF_UIScreenState.SubscribePopUp, Screen);
	}

	[Fact]
	public void AnOfferTriggerFiresOnceAtItsLevelAndThenWaitsFifteenLevels()
	{
		// Location 1, level 5 is a trigger point, and level 4 is not. The profile stores the fired
		// trigger as "0-1-5".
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

		// While the 15-level delay runs, each further attempt lowers it by one instead of firing.
		HF_OfferTriggerManager.Instance.TryTurnTrigger();
		Assert.Equal(14, Profile.OfferShowLevelDelay);
	}
}
