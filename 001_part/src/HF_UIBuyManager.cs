/*
 * Decides whether to offer a content pack for purchase, shows the unlock pop-up, and passes the
 * player's answer on to the purchase call and to analytics events sent through AdSystemBridge.
 * TryShowBuyWindow picks a proposal id for the pop-up and a separate purchase id. Its choice
 * depends on the current pack, level and location on the map and on one-shot offer triggers stored
 * in the player profile. OnUnlockConfirm handles the pop-up result; on acceptance it subscribes to
 * the in-app controller's success and fail events, and whichever fires sends or clears the stored
 * event keys and detaches both handlers. The event keys and purchase id are instance fields shared
 * across these steps, so a second offer started before the first finishes overwrites them.
 */
using System;
using UnityEngine;

public class HF_UIBuyManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the last instance to wake is the one reachable here.
    /// </summary>
    public static HF_UIBuyManager Instance { get; private set; }

    /// <summary>
    /// Callback run once after the player declines the offer. It is also cleared when the player
    /// accepts, so it never runs after a purchase.
    /// </summary>
    public Action OnPostShow;

    /// <summary>
    /// Id passed to the pop-up as text; it can differ from the pack actually bought, e.g. proposal
    /// 8 buys pack 2.
    /// </summary>
    public int packProposeID;

    /// <summary>
    /// Pack index handed to HF_BuyManager.Purchase when the offer is accepted.
    /// </summary>
    int packPurchaseID;

    /// <summary>
    /// Analytics event names for the current offer. They are set only when an automatic offer is
    /// shown and cleared once one of them is sent or the purchase fails.
    /// </summary>
    public string buyFlurryKey;
    public string noThanksFlurryKey;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Returns true when there is something to offer, and when showWindow is true it also opens the
    /// pop-up. An explicit packNumber offers that pack directly unless it is already bought; the
    /// default of -1 chooses the offer from the map position. With showWindow false the trigger
    /// flags stay set, but the ids are still updated.
    /// </summary>
    public bool TryShowBuyWindow(int packNumber = -1, bool showWindow = true)
    {
        // packs is indexed directly by packNumber, so an explicit number must be a valid pack
        // index.
        if(packNumber != -1 && HF_UIMapController.Instance.packs[packNumber].isBought)
            return false;

        // With buying switched off no offer is made, not even for an explicit pack.
        if(!HF_Constants.IsBuyingOn)
            return false;

        // Both ids start equal; the automatic branches below may set them to different values.
        packProposeID = packNumber;
        packPurchaseID = packNumber;

        // Automatic choice. Each case checks that the next pack isn't owned, that the position
        // matches, and that the profile trigger is still true. Showing the window clears the
        // trigger and saves the profile, so each triggered offer appears at most once per profile.
        if(packProposeID == -1)
        {
            switch(HF_UIMapController.Instance.CurrentPack)
            {
                // Example: in pack 0 at level 4, with pack 1 unowned and BUY_AMERICA_2 still set,
                // both ids become 1 and that trigger is cleared when the window is shown.
                case 0:
                    if(!HF_UIMapController.Instance.packs[1].isBought)
                    {
                        switch(HF_UIMapController.Instance.CurrentLevel)
                        {
                            case 2:
                                if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_1"])
                                {
                                    packProposeID = 1;
                                    packPurchaseID = 1;
                                    if(showWindow)
                                    {
                                        HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_1"] = false;
                                        buyFlurryKey = "BUY_AMERICA_1";
                                        noThanksFlurryKey = "NOTHANKS_AMERICA_1";
                                        HF_ProfileController.Instance.Save();
                                    }
                                }
                                break;
                            case 4:
                                if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_2"])
                                {
                                    packProposeID = 1;
                                    packPurchaseID = 1;
                                    if(showWindow)
                                    {
                                        HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_2"] = false;
                                        buyFlurryKey = "BUY_AMERICA_2";
                                        noThanksFlurryKey = "NOTHANKS_AMERICA_2";
                                        HF_ProfileController.Instance.Save();
                                    }
                                }
                                break;
                            case 6:
                                if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_3"])
                                {
                                    packProposeID = 1;
                                    packPurchaseID = 1;
                                    if(showWindow)
                                    {
                                        HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_3"] = false;
                                        buyFlurryKey = "BUY_AMERICA_3";
                                        noThanksFlurryKey = "NOTHANKS_AMERICA_3";
                                        HF_ProfileController.Instance.Save();
                                    }
                                }
                                break;
                            case 8:
                                if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_4"])
                                {
                                    packProposeID = 1;
                                    packPurchaseID = 1;
                                    if(showWindow)
                                    {
                                        HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_4"] = false;
                                        buyFlurryKey = "BUY_AMERICA_4";
                                        noThanksFlurryKey = "NOTHANKS_AMERICA_4";
                                        HF_ProfileController.Instance.Save();
                                    }
                                }
                                break;
							case 10:
								if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_5"])
								{
									packProposeID = 1;
									packPurchaseID = 1;
									if(showWindow)
									{
										HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_AMERICA_5"] = false;
										buyFlurryKey = "BUY_AMERICA_5";
										noThanksFlurryKey = "NOTHANKS_AMERICA_5";
										HF_ProfileController.Instance.Save();
									}
								}
								break;
                        }
                    }
                    break;

				// In pack 1 the Europe offers are checked first; the Asia offer applies only once
				// pack 2 is owned.
				case 1:
					//First
					if(!HF_UIMapController.Instance.packs[2].isBought)
					{
						// Both checks in this branch run in order. If level 12 of location 1 is
						// also the last level and location and BUY_EUROPE_2 is set, the second
						// block overwrites the ids and keys set by the first.
						if(HF_UIMapController.Instance.CurrentLevel == 12 &&
							HF_UIMapController.Instance.CurrentLocation == 1)
						{
							if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_1"])
							{
								packProposeID = 2;
								packPurchaseID = 2;

								if(showWindow)
								{
									HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_1"] = false;
									buyFlurryKey = "BUY_EUROPE_1";
									noThanksFlurryKey = "NOTHANKS_EUROPE_1";
									HF_ProfileController.Instance.Save();
								}
							}
						}

                        if(HF_UIMapController.Instance.IsLastLevel() && HF_UIMapController.Instance.IsLastLocation())
                        {
                            if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_2"])
                            {
                                // The pop-up receives 8 while the purchase targets pack 2.
                                packProposeID = 8;
                                packPurchaseID = 2;
                                if(showWindow)
                                {
                                    HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_2"] = false;
                                    buyFlurryKey = "BUY_EUROPE_2";
                                    noThanksFlurryKey = "NOTHANKS_EUROPE_2";
                                    HF_ProfileController.Instance.Save();
                                }
                            }
                        }
					}
					else
					{
						//Second
						if(!HF_UIMapController.Instance.packs[3].isBought &&
						   HF_UIMapController.Instance.IsLastLevel() && HF_UIMapController.Instance.IsLastLocation())
						{
							if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_ASIA_1"])
							{
								// The pop-up receives 9 while the purchase targets pack 3.
								packProposeID = 9;
								packPurchaseID = 3;
								
								if(showWindow)
								{
									HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_ASIA_1"] = false;
									buyFlurryKey = "BUY_ASIA_1";
									noThanksFlurryKey = "NOTHANKS_ASIA_1";
									HF_ProfileController.Instance.Save();
								}
							}
						}
					}
					break;


                // From pack 2, the Asia pack 3 is offered at the last level of the last location,
                // under proposal id 10.
                case 2:
                    if(!HF_UIMapController.Instance.packs[3].isBought 
                       && HF_UIMapController.Instance.IsLastLevel() && HF_UIMapController.Instance.IsLastLocation())
                    {
                        if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_ASIA_2"])
                        {
                            packProposeID = 10;
                            packPurchaseID = 3;
                                
                            if(showWindow)
                            {
                                HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_ASIA_2"] = false;
                                buyFlurryKey = "BUY_ASIA_2";
                                noThanksFlurryKey = "NOTHANKS_ASIA_2";
                                HF_ProfileController.Instance.Save();
                            }
                        }
                    }
                    break;

                // From pack 3, the Europe pack 2 is offered at the same end point, under proposal
                // id 11.
                case 3:
                    //Europe
                    if(!HF_UIMapController.Instance.packs[2].isBought && HF_UIMapController.Instance.IsLastLevel() && HF_UIMapController.Instance.IsLastLocation())
                    {
                        if(HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_3"])
                        {
                            packProposeID = 11;
                            packPurchaseID = 2;
                            
                            if(showWindow)
                            {
                                HF_ProfileController.Instance.CurrentProfile.offerTriggers["BUY_EUROPE_3"] = false;
                                buyFlurryKey = "BUY_EUROPE_3";
                                noThanksFlurryKey = "NOTHANKS_EUROPE_3";
                                HF_ProfileController.Instance.Save();
                            }
                        }
                    }

                    break;
            }
        }

        // An id other than -1 here means an automatic offer was found or an explicit pack passed
        // the checks above.
        if(packProposeID != -1) 
        {
            if(showWindow)
            {
                // OnUnlockConfirm removes its handler through HF_UIPopUpBase.Instance, so the
                // handler is released only if that instance is the window shown here.
                var wnd = HF_UIController.Instance.ShowPopUp(HF_UIScreenState.UnlockPopUp);
                wnd.SetParameters(packProposeID.ToString());
                wnd.OnFinish += OnUnlockConfirm;
                HF_UIController.Instance.CurrentState = HF_UIScreenState.UnlockPopUp;
            }

            // Returns true even when showWindow is false, which lets callers test for an offer
            // without showing it.
            return true;
        }

        return false;
    }

    /// <summary>
    /// success is true when the player accepted the offer.
    /// </summary>
    public void OnUnlockConfirm(bool success)
    {
        HF_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
        if(success)
        {
            // Handlers are subscribed for each accepted offer, and whichever of them runs first
            // detaches both.
            HF_BuyManager.Instance.Purchase(packPurchaseID);
            HF_InAppsController.Instance.OnPurchaseSuccess += SendBuyFlurryKey;
            HF_InAppsController.Instance.OnPurchaseFail += Unsubscribe;
            // The declined-offer callback must not run after an accepted offer.
            OnPostShow = null;

            // Any open upgrades pop-up, found among the UI controller's children by its state
            // name, is destroyed once the purchase starts.
            Transform popUp = HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString());

            if(popUp)
                Destroy(popUp.gameObject);
        }
        else
        {
            // Only automatic offers set noThanksFlurryKey, so an explicit-pack offer sends nothing
            // unless a key was left set earlier.
            if(AdSystemBridge.instance && !string.IsNullOrEmpty(noThanksFlurryKey))
            {
                AdSystemBridge.instance.SendEvent(noThanksFlurryKey);

                // Clearing happens inside the check, so with no AdSystemBridge the keys stay set
                // until they are overwritten.
                buyFlurryKey = null;
                noThanksFlurryKey = null;
            }

            if(OnPostShow != null)
            {
                // OnPostShow runs once and is then cleared, so a caller must set it again before
                // each offer.
                OnPostShow();
                OnPostShow = null;
            }
        }
    }

    /// <summary>
    /// Shows the unlock pop-up with proposal id 7 and purchase pack 1. It leaves analytics keys and
    /// offer triggers untouched, passes false to ShowPopUp and leaves CurrentState unchanged,
    /// unlike TryShowBuyWindow.
    /// </summary>
    public void ShowOfferWithFreeLevel()
    {
        var wnd = HF_UIController.Instance.ShowPopUp(HF_UIScreenState.UnlockPopUp, false);
        wnd.SetParameters("7");
        packPurchaseID = 1;
        wnd.OnFinish += OnUnlockConfirm;
    }


    public void Success()
    {
        HF_AudioController.Play("ui_buy_successful");
    }

    public void Fail()
    {
        
    }

    /// <summary>
    /// Purchase-success handler: sends the buy event for the accepted offer, clears both keys and
    /// detaches both in-app handlers, so a later purchase does not send it again.
    /// </summary>
    void SendBuyFlurryKey(HF_InAppsProduct product)
    {
        if(AdSystemBridge.instance && !string.IsNullOrEmpty(buyFlurryKey))
        {
            AdSystemBridge.instance.SendEvent(buyFlurryKey);

            buyFlurryKey = null;
            noThanksFlurryKey = null;
        }

        HF_InAppsController.Instance.OnPurchaseSuccess -= SendBuyFlurryKey;
        HF_InAppsController.Instance.OnPurchaseFail -= Unsubscribe;
    }

    /// <summary>
    /// Purchase-fail handler: drops the keys without sending anything, so a failed purchase records
    /// neither a buy nor a decline, and detaches both handlers. The product argument is ignored.
    /// </summary>
    void Unsubscribe(HF_InAppsProduct dummyNull)
    {
        buyFlurryKey = null;
        noThanksFlurryKey = null;
        HF_InAppsController.Instance.OnPurchaseSuccess -= SendBuyFlurryKey;
        HF_InAppsController.Instance.OnPurchaseFail -= Unsubscribe;
    }
}
