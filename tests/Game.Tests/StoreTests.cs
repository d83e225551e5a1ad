namespace GameTests;

using Store;
using UnityEngine;
using Xunit;
using static SceneBuilder;

public class StoreTests : GameRun
{
	HF_InAppsProduct bought, failed;

	public StoreTests()
	{
		Boot();
		CreateProfile("Anna");
		HF_InAppsController.Instance.OnPurchaseSuccess += product => bought = product;
		HF_InAppsController.Instance.OnPurchaseFail += product => failed = product;
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndTheFailPathRuns()
	{
		HF_InAppsController.Instance.Purchase(HF_InAppsProductType.PackEurope);
		Assert.Null(bought);
		Assert.Equal(HF_InAppsProductType.PackEurope, failed.type);
		Assert.False(HF_InAppsController.Instance.inAppsInfo.currentPlatform.InAppsTypesBoughtStatus.ContainsKey(HF_InAppsProductType.PackEurope));
	}

	[Fact]
	public void APaidPurchaseMarksItsProductBoughtAndTellsItsPack()
	{
		bool packTold = false;
		var pack = Obj("EuropeBtn", (Transform)null, typeof(ProductPack)).GetComponent<ProductPack>();
		pack.productType = HF_InAppsProductType.PackEurope;
		pack.OnPurchaseSuccess += () => packTold = true;

		AppStore.PayNextPurchase("packeurope");
		pack.PurchaseProduct();
		Assert.Equal(HF_InAppsProductType.PackEurope, bought.type);
		Assert.True(packTold);
		Assert.True(HF_InAppsController.Instance.inAppsInfo.currentPlatform.InAppsTypesBoughtStatus[HF_InAppsProductType.PackEurope]);

		pack.PurchaseProduct();
		Assert.Equal(HF_InAppsProductType.PackEurope, failed.type);
	}

	[Fact]
	public void PriceLabelsShowTheProductsPriceAndAnOfferBesideTheOldOne()
	{
		GameObject label = null, offer = null, newPrice = null, oldPrice = null;
		Engine.Build(() =>
		{
			label = Obj("Price", (Transform)null, typeof(tk2dTextMesh), typeof(HF_LocalizablePrice));
			Set(label.GetComponent<HF_LocalizablePrice>(), "productType", HF_InAppsProductType.PackAsia);
			GameObject panel = Obj("OfferPanel", (Transform)null);
			offer = Obj("Price", panel, typeof(tk2dTextMesh), typeof(HF_LocalizablePrice));
			newPrice = Obj("NewPrice", panel, typeof(tk2dTextMesh));
			oldPrice = Obj("OldPrice", panel, typeof(tk2dTextMesh));
			Set(offer.GetComponent<HF_LocalizablePrice>(), "productType", HF_InAppsProductType.PackAfricaOffer);
			Set(offer.GetComponent<HF_LocalizablePrice>(), "newPriceText", newPrice.GetComponent<tk2dTextMesh>());
			Set(offer.GetComponent<HF_LocalizablePrice>(), "oldPriceText", oldPrice.GetComponent<tk2dTextMesh>());
		});
		Engine.Run(0.1f);

		Assert.Equal("$2.99", label.GetComponent<tk2dTextMesh>().text);
		Assert.False(offer.activeSelf);
		Assert.Equal("$1.99", newPrice.GetComponent<tk2dTextMesh>().text);
		Assert.Equal("$2.99", oldPrice.GetComponent<tk2dTextMesh>().text);
	}
}
