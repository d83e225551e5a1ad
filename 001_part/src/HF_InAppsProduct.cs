using System;
using Store;

/// <summary>
/// A product of the store. An offer product names the product it discounts as its base.
/// </summary>
[Serializable]
public class HF_InAppsProduct
{
    public HF_InAppsProductType type;
    public string productId;
    public string defaultPrice;
    public bool isOffer;
    public HF_InAppsProduct baseProduct;
    public event Action OnPriceChanged;

    private string storePrice;

    /// <summary>
    /// The store's price, or the default price while the store gives none.
    /// </summary>
    public string price
    {
        get { return string.IsNullOrEmpty(storePrice) ? defaultPrice : storePrice; }
    }

    public string CurrentPrice
    {
        get { return price; }
    }

    public HF_InAppsProduct BaseProduct
    {
        get { return baseProduct ?? this; }
    }

    public void UpdatePrice()
    {
        string newPrice = AppStore.GetPrice(productId);
        if (newPrice == storePrice)
            return;
        storePrice = newPrice;
        if (OnPriceChanged != null)
            OnPriceChanged();
    }
}
