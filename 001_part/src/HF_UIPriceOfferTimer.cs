/*
 * Shows a countdown for an ad-bridge offer as an hours:minutes label plus a separate seconds
 * label, and keeps its GameObject active only while one of the configured product types is marked
 * as an offer. Awake subscribes to the bridge's update and expiry events and runs an initial
 * check. Each frame, Update recomputes the remaining time from the offer's expiry against real
 * time since startup.
 */
using UnityEngine;

public class HF_UIPriceOfferTimer : MonoBehaviour
{
    private int secondsLeft;
    private int minutesLeft;
    private int hoursLeft;

    [SerializeField]
    private tk2dTextMesh label;
    [SerializeField]
    private tk2dTextMesh secondsLabel;

    [SerializeField]
    private HF_InAppsProductType[] productTypes;

    /// <summary>
    /// Also writes the seconds label as a side effect. Remaining time at or below zero shows
    /// 00:00:00, and more than 99 hours is capped at 99:59:59.
    /// </summary>
    private string TextToShow
    {
        get
        {
            if (minutesLeft <= 0 && hoursLeft <= 0 && secondsLeft <= 0)
            {
                secondsLabel.text = "00";
                return "00:00:";
            }

            if (hoursLeft > 99)
            {
                secondsLabel.text = "59";
                return "99:59:";
            }

            secondsLabel.text = string.Format("{0,2:D2}", secondsLeft);

            string text = string.Format("{0,2:D2}", hoursLeft);

            text += ":";

            text += string.Format("{0,2:D2}", minutesLeft);

            return text + ":";
        }
    }

    void Awake()
    {
        // Without buying enabled or a bridge instance, the timer is hidden and never subscribes,
        // which is why OnDestroy checks for the bridge before unsubscribing.
        if (!HF_Constants.IsBuyingOn || !AdSystemBridge.instance)
        {
            gameObject.SetActive(false);
            return;
        }

        AdSystemBridge.instance.OnOfferUpdated += OnOfferUpdate;
        AdSystemBridge.instance.OnOfferExpired += OnOfferExpired;

        OnOfferUpdate(BridgeOfferType.Hummer);
    }

    void OnOfferUpdate(BridgeOfferType type)
    { 
        if (!HF_InAppsController.Instance || 
            HF_InAppsController.Instance.inAppsInfo == null ||
            HF_InAppsController.Instance.inAppsInfo.currentPlatform == null)
        {
            // Missing in-app data is treated the same as having no active offer.
            OnOfferExpired();
            return;
        }

		// The offer type passed in is not used; every configured product type is checked, and the
		// first one marked as an offer shows the timer.
		foreach (HF_InAppsProductType productType in productTypes)
		{
			if (HF_InAppsController.Instance.inAppsInfo.currentPlatform.GetProductByType(productType).isOffer)
			{
				OnOfferStart();
				return;
			}
		}
        OnOfferExpired();
    }

    void OnOfferStart()
    {
        gameObject.SetActive(true);
    }

    void Update()
    {
        System.TimeSpan ts = System.TimeSpan.FromSeconds(AdSystemBridge.instance.currentOffer.expiredTime - Time.realtimeSinceStartup);

        secondsLeft = ts.Seconds;
        minutesLeft = ts.Minutes;
        // Hours come from TotalHours, so days fold into hours: 1 day, 2 hours and 5 minutes gives
        // 26, shown as 26:05:.
        hoursLeft = Mathf.FloorToInt((float)ts.TotalHours);

        label.text = TextToShow;
    }

    void OnOfferExpired()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (AdSystemBridge.instance)
        {
            AdSystemBridge.instance.OnOfferUpdated -= OnOfferUpdate;
            AdSystemBridge.instance.OnOfferExpired -= OnOfferExpired;
        }
    }
}
