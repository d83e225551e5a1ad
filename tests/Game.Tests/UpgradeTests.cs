/*
 * Checks buying upgrades on a panel built in code for the group InteriorTime1: coins spent, level
 * raised, price label, stars and content images updated, too few coins refused with a message, and
 * the last level hiding the price and buy button. The constructor opens the map and builds a new
 * panel before each test. BuildPanel is public so the tutorial tests can reuse it.
 */
namespace GameTests;

using UnityEngine;
using Xunit;
using static SceneBuilder;

public class UpgradeTests : GameRun
{
	readonly HF_UIUpgrade panel;

	public UpgradeTests()
	{
		Boot();
		CreateProfile("Anna");
		Do("click btn_play");
		panel = BuildPanel();
		Engine.Run(0.1f);
	}

	/// <summary>An upgrade panel of the upgrades screen (a prefab of the location, not written).</summary>
	public static HF_UIUpgrade BuildPanel()
	{
		HF_UIUpgrade panel = null;
		// The particle prefab is registered under this resource path for the upgrade effect to
		// load.
		Resources.Add("FX/UpgradeCompletedParticle", Engine.Prefab(() => Obj("UpgradeCompletedParticle", (Transform)null)));
		Engine.Build(() =>
		{
			GameObject go = Obj("Upgrade", HF_UIController.Instance.gameObject);
			Obj("CoinPrice", Obj("BackUpgrade", go));
			Hidden("ToolTip", go);
			Obj("Completed", go);
			var label = Obj("Label", Obj("Price", go), typeof(tk2dTextMesh), typeof(HF_UILabel));
			panel = go.AddComponent<HF_UIUpgrade>();
			panel.Group = HF_UpgradeGroup.InteriorTime1;
			// There is one price per level, 0 to 3: level 0 costs 100, level 1 costs 200 and level
			// 2 costs 300. The 0 belongs to level 3, which is the last.
			panel.Prices = new[] { 100, 200, 300, 0 };
			panel.StarImages = new[] { Obj("Star1", go), Obj("Star2", go), Obj("Star3", go) };
			// There is one content image per level; after a purchase only the image of the new
			// level is active.
			panel.ContentImages = new[] { Obj("Content0", go), Obj("Content1", go), Obj("Content2", go), Obj("Content3", go) };
			Set(panel, "_priceLabel", label.GetComponent<HF_UILabel>());
			Set(panel, "_buyButton", Button("btn_buy", go, null));
		});
		return panel;
	}

	int Level
	{
		// The level is read from the profile controller, not from the panel.
		get { return HF_ProfileController.Instance.GetUpgradeLevel(HF_UpgradeGroup.InteriorTime1); }
	}

	[Fact]
	public void BuyingAnUpgradeSpendsCoinsAndRaisesItsLevel()
	{
		// 350 minus the first price of 100 leaves 250 and raises the level to 1. The second
		// purchase costs 200 and leaves 50 at level 2.
		HF_ProfileController.Instance.AddToBalance(350);
		Assert.Equal("100", panel.transform.Find("Price/Label").GetComponent<tk2dTextMesh>().text);
		Do("click btn_buy");
		Assert.Equal(250, HF_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal(1, Level);
		Assert.Equal("200", panel.transform.Find("Price/Label").GetComponent<tk2dTextMesh>().text);
		Assert.True(panel.StarImages[0].activeSelf);
		Assert.False(panel.StarImages[1].activeSelf);
		Assert.True(panel.ContentImages[1].activeSelf);
		Assert.False(panel.ContentImages[0].activeSelf);

		Do("click btn_buy");
		Assert.Equal(50, HF_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal(2, Level);
	}

	[Fact]
	public void TooFewCoinsAreRefusedWithTheirMessage()
	{
		// 99 is one coin short of the price of 100, so nothing is spent and the level stays 0.
		HF_ProfileController.Instance.AddToBalance(99);
		Do("click btn_buy");
		Assert.Equal(99, HF_ProfileController.Instance.CurrentProfile.Balance);
		Assert.Equal(0, Level);
		Assert.Equal(HF_UIScreenState.InfoPopUp, Screen);
		Assert.Equal("You don't have enough coins.", Shown("InfoPopUp/Message"));
	}

	[Fact]
	public void TheLastLevelShowsCompletedAndTheTimesFollowTheLevels()
	{
		var upgrades = Obj("Upgrades", (Transform)null, typeof(HF_Upgrades)).GetComponent<HF_Upgrades>();
		// An empty array must add nothing. At level 0 every used entry is 0, so the sum starts at
		// 0.
		upgrades.TimeMultiplier1 = new[] { 0f, 0.1f, 0.2f, 0.3f };
		upgrades.TimeMultiplier2 = new float[0];
		upgrades.TimeMultiplier3 = new[] { 0f, 0.05f, 0.1f, 0.15f };
		Assert.Equal(0f, upgrades.GetSumOfTimeMultiplers(), 3);

		HF_ProfileController.Instance.AddToBalance(600);
		// 100, 200 and 300 use up exactly 600 coins, so the balance ends at 0 at level 3. The
		// expected 0.3 matches TimeMultiplier1[3], with the other arrays adding nothing.
		Do("click btn_buy", "click btn_buy", "click btn_buy");
		Assert.Equal(3, Level);
		Assert.Equal(0, HF_ProfileController.Instance.CurrentProfile.Balance);
		// At the last level the price is hidden and the buy button no longer exists.
		Assert.False(panel.transform.Find("Price").gameObject.activeSelf);
		Assert.Null(GameObject.Find("btn_buy"));
		Assert.Equal(0.3f, upgrades.GetSumOfTimeMultiplers(), 3);
	}
}
