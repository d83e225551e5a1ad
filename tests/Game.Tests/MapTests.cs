namespace GameTests;

using UnityEngine;
using Xunit;

public class MapTests : GameRun
{
	readonly HF_UIMapController map;
	HF_Profile Profile { get { return HF_ProfileController.Instance.CurrentProfile; } }

	public MapTests()
	{
		Boot();
		CreateProfile("Anna");
		Do("click btn_play");
		map = Map;
	}

	static bool Shows(HF_UILevel level, string look)
	{
		return level.transform.Find(look).gameObject.activeSelf;
	}

	[Fact]
	public void PacksLocationsAndLevelsTakeTheirLooksFromTheProfile()
	{
		// Level 0 is passed with its star, level 1 is scored in relax mode, level 2 is only
		// unlocked, and level 3 stays locked.
		Profile.SetScore(0, 0, 0, 120);
		Profile.SetTarget(0, 0, 0, true);
		Profile.SetStarTarget(0, 0, 0, true);
		Profile.UnlockLevel(0, 0, 1);
		Profile.SetScore(0, 0, 1, 90);
		Profile.SetRelaxed(0, 0, 1, true);
		Profile.UnlockLevel(0, 0, 2);

		Do("click HawaiiBtn");
		HF_UILocation hawaii = map.packs[0].locations[0];
		Assert.Same(hawaii, HF_UILocation.Instance);
		Assert.True(hawaii.unlocked);
		Assert.Equal("Hawaii", HF_UILevel.SelectedLocation);
		Assert.True(Shows(hawaii.levels[0], "NormalStar") && Shows(hawaii.levels[0], "PassedLabel"));
		Assert.True(Shows(hawaii.levels[1], "NoobIcon") && !Shows(hawaii.levels[1], "NoobStar"));
		Assert.True(Shows(hawaii.levels[2], "EnabledLabel"));
		Assert.False(Shows(hawaii.levels[3], "EnabledLabel") || Shows(hawaii.levels[3], "PassedLabel"));
		// Location 1 stays locked and shows only its locked look.
		Assert.False(map.packs[0].locations[1].unlocked);
		Assert.True(map.packs[0].locations[1].locked.activeSelf);
		Assert.False(map.packs[0].locations[1].active.activeSelf);

		Assert.False(map.packs[1].isBought);
		Assert.True(map.packs[1].notBought.activeSelf);
		Assert.True(map.packs[2].transform.Find("NotAvailable").gameObject.activeSelf);
	}

	[Fact]
	public void FinishingLevelsUnlocksTheNextThenTheNextLocationThenFinishesThePack()
	{
		Do("click HawaiiBtn");
		map.CurrentLevel = 0;
		Assert.True(map.UnlockNextLevel(true));
		Assert.True(Profile.IsLevelUnlocked(0, 0, 1));
		Assert.True(Shows(map.packs[0].locations[0].levels[1], "EnabledLabel"));

		// The last levels are finished from the results screen, with the map hidden.
		HF_UIController.Instance.CurrentState = HF_UIScreenState.LevelEnd;
		Engine.Run(Program.Settle);
		map.CurrentLevel = WorldMap.LevelsNumber - 1;
		// Without the flag, the last level unlocks nothing. With it, the next location opens and
		// is remembered as the one to unlock.
		Assert.False(map.UnlockNextLevel());
		Assert.False(Profile.IsLocationUnlocked(0, 1));
		Assert.False(map.UnlockNextLevel(true));
		Assert.True(Profile.IsLocationUnlocked(0, 1));
		Assert.Equal(1, Profile.LocationToUnlock);
		Assert.False(Profile.IsPackFinished(0));

		map.CurrentLocation = 1;
		// The last level of the last location finishes the pack instead, and the next pack stays
		// locked.
		Assert.False(map.UnlockNextLevel(true));
		Assert.True(Profile.IsPackFinished(0));
		Assert.Equal(0, Profile.PackToComplete);
		Assert.False(Profile.IsPackUnlocked(1));
	}

	[Fact]
	public void ALockedPackShowsItsPriceAndStaysLockedWhenTheStoreRefuses()
	{
		bool failed = false;
		HF_InAppsController.Instance.OnPurchaseFail += product => failed = true;
		// No purchase has been paid in advance, so the store refuses and every sign of the pack
		// stays locked.
		Assert.Equal("$2.99", Shown("WorldMapPopUp/Pack1/AmericaBtn/NotBought/Price"));
		Do("click AmericaBtn");
		Assert.True(failed);
		Assert.False(map.packs[1].isBought);
		Assert.True(map.packs[1].notBought.activeSelf);
		Assert.False(Profile.IsPackUnlocked(1));

		Do("click EuropeBtn");
		Assert.Equal("Europe is not on sale yet.", Shown("InfoPopUp/Message"));
	}

	[Fact]
	public void APaidPackIsBoughtAndOpensWithItsFirstLevel()
	{
		// Its first location may already be open, its first level not.
		Profile.UnlockLocation(1, 0);
		Store.AppStore.PayNextPurchase("packamerica");
		Do("click AmericaBtn");
		Assert.True(map.packs[1].isBought);
		Assert.False(map.packs[1].notBought.activeSelf);
		// The purchase is saved under the button's name in the Options container.
		Assert.Equal(1, HF_SaveWrapper.Instance.GetInt("AmericaBtn", 0, HF_SaveController.ContainerType.Options, 0));

		// The pack and its first level show as unlocked only after the map opens again.
		Do("click btn_mainmenu", "click btn_play");
		Assert.True(Profile.IsPackUnlocked(1));
		Assert.True(Profile.IsLevelUnlocked(1, 0, 0));
	}
}
