using System;
using System.Collections.Generic;
using Store;
using UnityEngine;

/// <summary>
/// Sells the store's products. Purchases go to the store; the bought types are kept in the current
/// platform's InAppsTypesBoughtStatus.
/// </summary>
public class HF_InAppsController : MonoBehaviour
{
    /// <summary>
    /// The bought status is a Dictionary, which Unity's serializer does not save, unlike the
    /// products list.
    /// </summary>
    [Serializable]
    public class InAppsPlatform
    {
        public List<HF_InAppsProduct> products = new List<HF_InAppsProduct>();
        public Dictionary<HF_InAppsProductType, bool> InAppsTypesBoughtStatus = new Dictionary<HF_InAppsProductType, bool>();

        public HF_InAppsProduct GetProductByType(HF_InAppsProductType type)
        {
            // Gives the first product of that type, or null when no product has it.
            return products.Find(p => p.type == type);
        }
    }

    [Serializable]
    public class InAppsInfo
    {
        public InAppsPlatform currentPlatform = new InAppsPlatform();
    }

    public static HF_InAppsController Instance { get; private set; }

    public InAppsInfo inAppsInfo = new InAppsInfo();
    public event Action<HF_InAppsProduct> OnPurchaseSuccess;
    public event Action<HF_InAppsProduct> OnPurchaseFail;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        foreach (HF_InAppsProduct product in inAppsInfo.currentPlatform.products)
            product.UpdatePrice();
    }

    public void Purchase(HF_InAppsProductType type)
    {
        HF_InAppsProduct product = inAppsInfo.currentPlatform.GetProductByType(type);
        // A type with no product, or buying turned off, fails at once. In the first case
        // OnPurchaseFail gets null.
        if (product == null || !HF_Constants.IsBuyingOn)
        {
            if (OnPurchaseFail != null)
                OnPurchaseFail(product);
            return;
        }
        AppStore.Purchase(product.productId, paid =>
        {
            if (paid)
            {
                // Set only when the store reports the purchase paid. A failed purchase leaves any
                // earlier entry as it is.
                inAppsInfo.currentPlatform.InAppsTypesBoughtStatus[type] = true;
                if (OnPurchaseSuccess != null)
                    OnPurchaseSuccess(product);
            }
            else if (OnPurchaseFail != null)
                OnPurchaseFail(product);
        });
    }
}
