using System;

/// <summary>
/// A pack sold in the store: buys its product and tells when this product's purchase succeeded.
/// </summary>
public class ProductPack : HF_InAppsProductBehaviour
{
    public event Action OnPurchaseSuccess;

    void OnEnable()
    {
        HF_InAppsController.Instance.OnPurchaseSuccess += OnProductPurchased;
    }

    void OnDisable()
    {
        HF_InAppsController.Instance.OnPurchaseSuccess -= OnProductPurchased;
    }

    public void PurchaseProduct()
    {
        HF_InAppsController.Instance.Purchase(productType);
    }

    private void OnProductPurchased(HF_InAppsProduct product)
    {
        if (product.type == productType && OnPurchaseSuccess != null)
            OnPurchaseSuccess();
    }
}
