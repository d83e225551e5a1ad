/*
 * Shows an in-app product's price on a tk2d text mesh. A localized label can be put in front of
 * it. When the store's current price differs from the base price, it switches to an offer layout
 * with a crossed-out old price and a separate new-price text. Awake caches the configured scales
 * and subscribes to the text-change events of up to two HF_LocalizableText components and to the
 * product's price-change event. All of these lead to OnTextChange, which rebuilds every string.
 * Each text is reset to its cached scale and then shrunk evenly so its estimated width stays
 * within its configured maximum.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class HF_LocalizablePrice : MonoBehaviour
{
    /// <summary>
    /// Factor applied to the background sprite's cached scale while an offer is shown; the
    /// non-offer case always uses 1.
    /// </summary>
    [SerializeField]
    private float backgroundOfferMultiplicator = 1;

    private HF_LocalizableText myLocText = null;
    private HF_LocalizableText newLocText = null;

    private tk2dTextMesh myText = null;
    /// <summary>
    /// Scales captured in Awake; every resize starts again from these, so repeated shrinking does
    /// not compound.
    /// </summary>
    private Vector3 myTextScale;
    [SerializeField]
    private float myTextMaxSize = 0;

    [SerializeField]
    private tk2dTextMesh newPriceText = null;
    private Vector3 newPriceTextScale;
    [SerializeField]
    private float newPriceTextMaxSize = 0;

    [SerializeField]
    private tk2dTextMesh oldPriceText = null;
    private Vector3 oldPriceTextScale;
    [SerializeField]
    private float oldPriceTextMaxSize = 0;

    [SerializeField]
    private tk2dBaseSprite oldPriceCross = null;
    [SerializeField]
    private bool scaleYCross = false;

    [SerializeField]
    private tk2dBaseSprite backgroundSprite = null;
    private Vector3 baseScale;

    /// <summary>
    /// Shown when there is no current store price; it is overwritten with the product's
    /// defaultPrice whenever a product is found.
    /// </summary>
    [SerializeField]
    private string defaultPrice;
    [SerializeField]
    private HF_InAppsProductType productType;
    private HF_InAppsProduct myProduct = null;

    /// <summary>
    /// True only when the localizable text on this object exists, is enabled and has a non-empty
    /// id.
    /// </summary>
    private bool isLocalizationActive
    {
        get { return myLocText && myLocText.enabled && !string.IsNullOrEmpty(myLocText.Id); }
    }
    
    private bool isLocalizationNewActive
    {
        get { return newLocText && newLocText.enabled && !string.IsNullOrEmpty(newLocText.Id); }
    }

    /// <summary>
    /// Resolves the product for productType lazily from the current platform; while the controller
    /// or its info is missing it stays null and is looked up again on the next access.
    /// </summary>
    private HF_InAppsProduct MyProduct
    {
        get
        {
            if (myProduct == null)
            {
                if (HF_InAppsController.Instance && HF_InAppsController.Instance.inAppsInfo != null)
                {
                    myProduct = HF_InAppsController.Instance.inAppsInfo.currentPlatform.GetProductByType(productType);
                }
            }
            return myProduct;
        }
    }
    
    private void Awake()
    {
        myText = GetComponent<tk2dTextMesh>();
        if (myText)
        {
            myTextScale = myText.scale;
        }
        
        if (oldPriceText)
        {
            oldPriceTextScale = oldPriceText.scale;
        }
        
        if (newPriceText)
        {
            newPriceTextScale = newPriceText.scale;
        }
        
        myLocText = GetComponent<HF_LocalizableText>();
        if (myLocText)
        {
            myLocText.OnTextChange += OnTextChange;
        }
        
        if (newPriceText)
        {
            newLocText = newPriceText.gameObject.GetComponent<HF_LocalizableText>();
        }
        if (newLocText)
        {
            newLocText.OnTextChange += OnTextChange;
        }

        // Price changes reported by the product reach OnUpdate; OnDestroy removes the handler
        // through the same property.
        if (MyProduct != null)
        {
            MyProduct.OnPriceChanged += OnUpdate;
        }
        
        if (backgroundSprite)
        {
            baseScale = backgroundSprite.scale;
        }
    }
    
    /// <summary>
    /// When the own label is active, its Start calls its OnUpdate, which fires OnTextChange through
    /// the subscription made in Awake; only otherwise is the first build triggered here.
    /// </summary>
    private void Start()
    {
        if (!isLocalizationActive)
        {
            OnUpdate();
        }
    }
    
    private void OnDestroy()
    {
        if (myLocText)
        {
            myLocText.OnTextChange -= OnTextChange;
        }

        if (newLocText)
        {
            newLocText.OnTextChange -= OnTextChange;
        }
        
        if (MyProduct != null)
        {
            MyProduct.OnPriceChanged -= OnUpdate;
        }
    }
    
    private void OnTextChange()
    {
        string currentPrice = string.Empty;
        string oldPrice = string.Empty;
        string lastTemp = string.Empty;
        string newTemp = string.Empty;
        string price = string.Empty;
        
        // Localized prefix, e.g. a "Buy for " label, placed before the price; it is empty when
        // neither object has a localizable text.
        price = GetLocalizablePart();
        
        if (MyProduct != null)
        {
            defaultPrice = MyProduct.defaultPrice;
            currentPrice = MyProduct.CurrentPrice;
            // The offer is detected by the current store price, once loaded, differing from the
            // base product price.
            oldPrice = MyProduct.BaseProduct.price;
            // Example: current "1.99" with base "2.99" gives an offer; a current price that is
            // still empty never counts as an offer.
            bool isOfferActive = !string.IsNullOrEmpty(currentPrice) && currentPrice != oldPrice;

            gameObject.SetActive(!isOfferActive);
            
            if (oldPriceCross)
            {
                oldPriceCross.gameObject.SetActive(isOfferActive);
            }
            
            if (oldPriceText)
            {
                oldPriceText.gameObject.SetActive(isOfferActive);
                if (isOfferActive && !string.IsNullOrEmpty(oldPrice))
                {
                    ShowOldPrice(oldPrice);
                }
            }
            
            if (newPriceText)
            {
                newPriceText.gameObject.SetActive(isOfferActive);
                if (isLocalizationNewActive)
                {
                    newTemp = newPriceText.text;
                }
                
                myText.gameObject.SetActive(!isOfferActive);
                // The new-price text uses the same localized prefix as the main text, followed by
                // the store's current price.
                newPriceText.text = price + currentPrice;
                newPriceText.scale = newPriceTextScale;
                // The width is measured only while the object is active, so a hidden text keeps
                // its cached scale.
                if (newPriceText.gameObject.activeSelf)
                {
                    if (newPriceText.GetEstimatedMeshBoundsForString(newPriceText.text).size.x > newPriceTextMaxSize)
                    {
                        // Example: cached scale 1, max 4, estimated width 5 gives scale 0.8, which
                        // brings the width to about 4.
                        newPriceText.scale = newPriceTextScale * (newPriceTextMaxSize / newPriceText.GetEstimatedMeshBoundsForString(newPriceText.text).size.x);
                    }
                }
            }
            
            if (backgroundSprite)
            {
                backgroundSprite.scale = baseScale * (isOfferActive ?  backgroundOfferMultiplicator : 1);
            }
        }
        
        if (isLocalizationActive)
        {
            lastTemp = myText.text;
        }

        // Falls back to defaultPrice while the store price is empty, including when no product was
        // found.
        myText.text = price + (string.IsNullOrEmpty(currentPrice) ? defaultPrice : currentPrice);
        myText.scale = myTextScale;
        if (myText.gameObject.activeSelf)
        {
            if (myText.GetEstimatedMeshBoundsForString(myText.text).size.x > myTextMaxSize)
            {
                myText.scale = myTextScale * (myTextMaxSize / myText.GetEstimatedMeshBoundsForString(myText.text).size.x);
            }
        }
    }

    /// <summary>
    /// Prefers the component on this object, and falls back to the new-price object's component
    /// only when this one is absent; enabled state and id are not checked here.
    /// </summary>
    private string GetLocalizablePart()
    {
        string result = string.Empty;
        if (myLocText)
        {
            result = HF_LocalizationController.Get(myLocText.Id);
        }
        else if (newLocText)
        {
            result = HF_LocalizationController.Get(newLocText.Id);
        }
        return result;
    }

    /// <summary>
    /// Both localized branches still end in OnTextChange, because HF_LocalizableText.OnUpdate
    /// raises its OnTextChange callback after refreshing the label.
    /// </summary>
    private void OnUpdate()
    {
        if (isLocalizationActive)
        {
            myLocText.OnUpdate();
        }
        else if (isLocalizationNewActive)
        {
            newLocText.OnUpdate();
        }
        else
        {
            OnTextChange();
        }
    }

    /// <summary>
    /// Sets and fits the old price text, then stretches the cross sprite so it spans the text.
    /// </summary>
    private void ShowOldPrice(string oldPrice)
    {
        if (string.IsNullOrEmpty(oldPrice))
        {
            return;
        }
        
        oldPriceText.text = oldPrice;
        oldPriceText.scale = oldPriceTextScale;
        if (oldPriceText.gameObject.activeSelf)
        {
            if (oldPriceText.GetEstimatedMeshBoundsForString(oldPriceText.text).size.x > oldPriceTextMaxSize)
            {
                oldPriceText.scale = oldPriceTextScale * (oldPriceTextMaxSize / oldPriceText.GetEstimatedMeshBoundsForString(oldPriceText.text).size.x);
            }
        }
        
        if (!oldPriceCross)
        {
            return;
        }
        
        Vector3 newScale = Vector3.one;
        if (string.IsNullOrEmpty(oldPriceText.text))
        {
            return;
        }

        if (oldPriceText.gameObject.activeSelf && oldPriceCross.gameObject.activeSelf)
        {
            Bounds textSize = oldPriceText.GetEstimatedMeshBoundsForString(oldPriceText.text);
            Bounds crossSize = oldPriceCross.GetBounds();
            // Example: text width 3 and a cross bounds width of 1.5 at x scale 1 give an x scale
            // of 2; the height is matched only when scaleYCross is set.
            newScale.x = oldPriceCross.scale.x * textSize.size.x / crossSize.size.x;
            newScale.y = scaleYCross ? oldPriceCross.scale.y * textSize.size.y / crossSize.size.y : oldPriceCross.scale.y;
            newScale.z = oldPriceCross.scale.z;
            oldPriceCross.scale = newScale;
        }
    }
}
