/*
 * Drives one pack button on the world map. Awake resolves the pack's overlay children ("Active",
 * "NotBought", "Locked", optional "NotAvailable", and the parent's "CompletedOutline"), then works
 * out whether the pack is bought before the map enables or disables it. Enable and Disable pick
 * which overlay shows from isBought, notOffered and the per-profile flags. A click either starts a
 * DLC download, opens the pack by zooming in and activating its locations, or starts a purchase.
 * Unlock, completion and purchase sequences spawn a particle whose HF_Autodestroy onDestroy
 * callback finishes the step; input and back keys stay blocked while that particle lives.
 */
using System;
using UnityEngine;

public class HF_UILocationsPack : MapElement
{
	/// <summary>
	/// Awake sets each location's number to its array index, and ActiveLocationIndex indexes into
	/// this array.
	/// </summary>
	public HF_UILocation[] locations;

    [SerializeField]
    private UnityEngine.GameObject[] active = new UnityEngine.GameObject[2];
	
	[SerializeField]
    private Transform MarkSelection;

	[SerializeField]
	private GameObject packOn;

	// Complete pack context
	private GameObject completedOutline;

	/// <summary>
	/// notBought, locked and notAvailable are overlay children. Disable turns them all off and then
	/// shows at most one of them.
	/// </summary>
	[HideInInspector]
	public GameObject notBought;
	[HideInInspector]
	public GameObject locked;
	[HideInInspector]
	public GameObject notAvailable;

	/// <summary>
	/// zoom and act are switched together. InitializePack enables them only when the DLC state is
	/// Ready, and Activate forces both on before opening the pack.
	/// </summary>
	private HF_UIZoomAfterClick zoom;
	private HF_UISetActiveOnClick act;

    [HideInInspector]
    public bool notOffered = false;
    [HideInInspector]
    public bool isBought = false;
    public HF_DLCPackCode dlcPackCode;
    [HideInInspector]
    public DlcStateContainer packDlcState;

    [SerializeField]
    private ProductPack productPack;

	private int _activeLocationIndex = 0;

	/// <summary>
	/// Every set persists the value per profile under the key gameObject.name +
	/// "activeLocationIndex". For example, an object named "EuropeBtn" uses the key
	/// "EuropeBtnactiveLocationIndex" in the current profile's slot.
	/// </summary>
	public int ActiveLocationIndex
	{
		get { return _activeLocationIndex; }
		set
		{
			_activeLocationIndex = value;
            HF_SaveWrapper.Instance.SetInt(gameObject.name + "activeLocationIndex", _activeLocationIndex, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
		}
	}

	private tk2dUIHoverItem uiHoverItem;
    private bool isUnlockAnimationPlaying;

	protected override void Awake()
	{
		base.Awake();

        // The DLC is looked up by the enum member's name as text.
        packDlcState = AdSystemBridge.instance.GetDlc(dlcPackCode.ToString(), true);

        if (active != null && active.Length > 1)
        {
            active[1] = transform.Find("Active").gameObject;
        }
        else
        {
            active = new GameObject[1];
            active[0] = transform.Find("Active").gameObject;
        }

        notBought = transform.Find("NotBought").gameObject;
		locked = transform.Find("Locked").gameObject;

        // "NotAvailable" is optional and is tested for before use. The other children must exist,
        // because .gameObject is read from the Find result directly.
        if (transform.Find("NotAvailable"))
            notAvailable = transform.Find("NotAvailable").gameObject;
        else
            notAvailable = null;
		completedOutline = transform.parent.Find("CompletedOutline").gameObject;


		if (zoom == null)
		{
			zoom = GetComponent<HF_UIZoomAfterClick>();
		}

		act = GetComponent<HF_UISetActiveOnClick>();

		for (int i = 0; i < locations.Length; i++)
		{
			locations[i].number = i;
		}

		uiHoverItem = GetComponent<tk2dUIHoverItem>();

		if (uiHoverItem)
		{
			uiHoverItem.OnToggleHover += OnToggleHover;
		}

		// The product argument is not read, so null is passed. This sets isBought before the map
		// later enables or disables the button.
		CheckForBoughtStatus(null);
	}

	protected void Start()
	{
		// The "HawaiiBtn" object skips these subscriptions. CheckForBoughtStatus always treats it
		// as bought, and OnClick never sends it through the DLC check.
		if (gameObject.name != "HawaiiBtn")
		{
			productPack.OnPurchaseSuccess += OnPurchased;
			HF_InAppsController.Instance.OnPurchaseSuccess += CheckForBoughtStatus;
		}
	}

	/// <summary>
	/// This hides MapElement.OnDestroy, so it calls the base explicitly to drop the click
	/// subscription after removing its own handlers.
	/// </summary>
	protected new void OnDestroy()
	{
		if (uiHoverItem)
		{
			uiHoverItem.OnToggleHover -= OnToggleHover;
		}
		HF_InAppsController.Instance.OnPurchaseSuccess -= CheckForBoughtStatus;

		base.OnDestroy();
	}

	/// <summary>
	/// Unlike Activate, this opens the pack unconditionally, enabling both components and
	/// simulating the click and zoom every time.
	/// </summary>
	public void ZoomAndEnable()
	{
		act.enabled = true;
		zoom.enabled = true;
		act.SimulateClick();
		zoom.Zoom(false);

	}


	/// <summary>
	/// Opens the pack. It runs the open sequence only if act or zoom is off, reloads the saved
	/// location index, blocks input for 0.5 s unless already blocked, records this pack as current
	/// and hides the back button. It then enables every location's button according to its unlocked
	/// flag. The saved index must be below locations.Length for the final Activate.
	/// </summary>
	public override void Activate()
	{
		if (!act.enabled || !zoom.enabled)
		{
			act.enabled = true;
			zoom.enabled = true;
			act.SimulateClick();
			zoom.Zoom(false);
		}
		
		// Goes through the setter, so the loaded value is written straight back under the same
		// key.
		ActiveLocationIndex = HF_SaveWrapper.Instance.GetInt(gameObject.name + 
			"activeLocationIndex", 0, HF_SaveController.ContainerType.Profiles, HF_ProfileController.Instance.CurrentProfile.index);
		
		if (!HF_BlockAll.Activated)
		{
			HF_BlockAll.Instance.Activate(0.5f);
		}

		HF_UIMapController.Instance.CurrentPack = number;
		HF_UIMapController.Instance.HideBackButton();

		// Runs from the last location down to index 0; the saved active location is activated only
		// after all of them are set.
		for (int i = locations.Length - 1; i > -1; i--)
		{
			locations[i].EnableButton();
			if (locations[i].unlocked)
			{
				locations[i].Enable();
			}
			else
			{
				locations[i].Disable();
			}
		}
		locations[ActiveLocationIndex].Activate();
	}

	/// <summary>
	/// The unused tk2dButton parameter gives this the same shape as the button handlers used in
	/// this file.
	/// </summary>
	public void Deactivate(tk2dButton source = null)
	{		
		HF_UIMapController.Instance.ShowBackButton();
		
		foreach (HF_UILocation location in locations)
		{
			location.DisableButton();
		}
	}

	/// <summary>
	/// Shared setup for Enable and Enable2. If the profile still has this pack's unlock animation
	/// pending, it plays a sound and spawns "Pack" + name without "Btn" + "Unlock" (for example
	/// "AfricaBtn" gives "PackAfricaUnlock"). It then clears the pending flag so the animation
	/// plays once, and disables the button until OnUnlockAnimationFinished. Otherwise, unless that
	/// animation is still running, it shows the active visuals and enables the element.
	/// </summary>
	private void InitializePack()
	{
		if (HF_ProfileController.Instance.CurrentProfile.GetPackUnlockAnimation(number))
		{
            HF_AudioController.Play("menu_open_pack");

            GameObject particle = HF_Particles.Spawn("Pack" + name.Replace("Btn", string.Empty) + "Unlock", transform);
			if (particle != null)
			{
				HF_Autodestroy autodestroy = particle.GetComponent<HF_Autodestroy>();
				if (autodestroy)
				{
					autodestroy.onDestroy += OnUnlockAnimationFinished;
				}

                // Input, back keys and the active visuals stay off until the particle's onDestroy
                // reaches OnUnlockAnimationFinished.
                isUnlockAnimationPlaying = true;
				HF_BlockAll.Activated = true;
				HF_UIController.Instance.AllowBackKeys = false;
                HF_Utils.SetActiveAll(active, false);
            }

            HF_ProfileController.Instance.CurrentProfile.SetPackUnlockAnimation(number, false);
			
			button.enabled = false;
		}
        else if (!isUnlockAnimationPlaying)
		{
            HF_Utils.SetActiveAll(active, true);
            base.Enable();
		}

		notBought.SetActive(false);
		locked.SetActive(false);

		if (notAvailable != null)
		{
			notAvailable.SetActive(false);
		}

		tk2dButton packButton = GetComponent<tk2dButton>();
		packButton.scaleOnButtonDown = true;
		
		completedOutline.SetActive(HF_ProfileController.Instance.CurrentProfile.GetPackComplete(number));

        // The pack can only be zoomed into and opened once its DLC content is Ready; otherwise a
        // click goes to the download path in OnClick.
        if (packDlcState != null && packDlcState.state == DlcState.Ready)
        {
            zoom.enabled = true;
            act.enabled = true;
        }
        else
        {
            zoom.enabled = false;
            act.enabled = false;
        }

        // For a bought pack whose first location or first level is still locked, the pack (if
        // needed), location 0 and level 0 of location 0 are unlocked and saved, so a bought pack
        // always opens with something playable.
        if (isBought && 
            (!HF_ProfileController.Instance.CurrentProfile.IsLocationUnlocked(number, 0) ||
	            !HF_ProfileController.Instance.CurrentProfile.IsLevelUnlocked (number, 0, 0)))
        {
            if (!HF_ProfileController.Instance.CurrentProfile.IsPackUnlocked(number))
            {
                HF_ProfileController.Instance.CurrentProfile.UnlockPack(number);
            }
            HF_ProfileController.Instance.CurrentProfile.UnlockLocation(number, 0);
            HF_ProfileController.Instance.CurrentProfile.UnlockLevel(number, 0, 0);
            HF_ProfileController.Instance.Save();
        }
    }

	
	/// <summary>
	/// After InitializePack, refreshes each location's unlocked flag from the profile. While the
	/// pack is not zoomed in, it also hides each location's line.
	/// </summary>
	public override void Enable()
	{
        InitializePack();
		
		for (int locationIndex = 0; locationIndex < locations.Length; locationIndex++)
		{
            locations[locationIndex].unlocked = HF_ProfileController.Instance.CurrentProfile.IsLocationUnlocked(number, locationIndex);

            if (!zoom.IsActive)
			{
				locations[locationIndex].ButHideLineAnyway();
			}
		}
	}

    /// <summary>
    /// Runs only the pack setup, leaving the locations' unlocked flags and lines as they are.
    /// </summary>
    public void Enable2()
    {
        InitializePack();
    }

    /// <summary>
    /// Reverses everything InitializePack locked when the unlock particle was spawned. If the DLC
    /// is still not Ready and the ad bridge exists, it requests an update and shows the download
    /// popup straight away.
    /// </summary>
    private void OnUnlockAnimationFinished()
	{
        isUnlockAnimationPlaying = false;
		HF_BlockAll.Activated = false;
		if (HF_UIController.Instance)
		{
			HF_UIController.Instance.AllowBackKeys = true;
		}
		button.enabled = true;
		base.Enable();
        HF_Utils.SetActiveAll(active, true);

		HF_ProfileController.Instance.Save();

        if (AdSystemBridge.instance && packDlcState.state != DlcState.Ready)
        {
            packDlcState = AdSystemBridge.instance.UpdateDlc(dlcPackCode.ToString());

            HF_UIDownloadDlcPopUp.Show(packDlcState);
        }
    }
	
	private void OnCompletedAnimationFinished()
	{
        completedOutline.SetActive(true);
	}

	/// <summary>
	/// Restarts the menu music if another track is playing. If the profile already recorded the
	/// completion animation, it only shows the outline. Otherwise it records the pack as complete
	/// with the animation shown, and shows the outline when the "...Completed" particle is
	/// destroyed. If no particle spawns, the outline appears at the next InitializePack, which
	/// reads the complete flag.
	/// </summary>
	public void CompletePack()
	{
        if (HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic))
        {
            HF_AudioController.Instance.StopMusic();

            if (HF_UIController.Instance)
            {
                HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true, 0);
            }
        }

		if (HF_ProfileController.Instance.CurrentProfile.GetPackCompletedAnimation(number))
		{
			OnCompletedAnimationFinished();
			return;
		}
		
		HF_ProfileController.Instance.CurrentProfile.SetPackComplete(number, true);
		HF_ProfileController.Instance.CurrentProfile.SetPackCompletedAnimation(number, true);

		GameObject particle = HF_Particles.Spawn("Pack" + name.Replace("Btn", string.Empty) + "Completed", transform);
		if (particle != null)
		{
			HF_Autodestroy autodestroy = particle.GetComponent<HF_Autodestroy>();
			if (autodestroy)
			{
                autodestroy.onDestroy += OnCompletedAnimationFinished;
			}
		}

        if (name == "AustraliaBtn")
        {
            HF_AudioController.Play("menu_open_pack");
        }
    }

	/// <summary>
	/// After switching the element, zoom, act and active visuals off and clearing every overlay,
	/// exactly one overlay is chosen. Not bought and notOffered with a NotAvailable child shows
	/// notAvailable. Any other unbought case shows notBought. A bought pack shows locked. Every
	/// location is then marked not unlocked.
	/// </summary>
	public override void Disable()
	{
		base.Disable();

		zoom.enabled = false;
		act.enabled = false;
        HF_Utils.SetActiveAll(active, false);

		if (locked.activeSelf)
		{
			locked.SetActive(false);
		}

		if (notBought.activeSelf)
		{
			notBought.SetActive(false);
		}
		
		if (notAvailable && notAvailable.activeSelf)
		{
			notAvailable.SetActive(false);
		}

		if (notAvailable != null && !isBought)
		{
			if(notOffered && !isBought)
			{
				if (!notAvailable.activeSelf)
				{
					notAvailable.SetActive(true);
				}

				if (notBought.activeSelf)
				{
					notBought.SetActive(false);
				}
			}
			else
			{
				if (notAvailable.activeSelf)
				{
					notAvailable.SetActive(false);
				}

				if (!notBought.activeSelf)
				{
					notBought.SetActive(true);
				}
			}
		}
		else if (!isBought)
		{
            if (!notBought.activeSelf)
			{
				notBought.SetActive(true);
			}
		}	
		else
		{
			if (!locked.activeSelf)
			{
				locked.SetActive(true);
			}
		}

		GetComponent<tk2dButton>().scaleOnButtonDown = false;

		completedOutline.SetActive(false);

		for (int i = 0; i < locations.Length; i++)
		{
			locations[i].unlocked = false;
		}
	}

	/// <summary>
	/// While the pointer is over the button and the not-bought overlay is visible, its child
	/// animations play. Otherwise they stop, and each move, rotate and scale animation snaps back
	/// to its first waypoint, start angle or start scale. Scale resets go to the sprite when one is
	/// set, else to the transform.
	/// </summary>
	private void OnToggleHover(tk2dUIHoverItem hoverItem)
	{
		if (hoverItem.IsOver && notBought.activeSelf)
		{
			foreach (HF_Animations ani in notBought.GetComponentsInChildren<HF_Animations>())
			{
				ani.Play();
			}
		}
		else
		{
			foreach (HF_Animations ani in notBought.GetComponentsInChildren<HF_Animations>())
			{
				ani.Stop();

				foreach (HF_AnimationMove m in ani.moveAnimations)
				{
					if (m.useWorldCoord)
					{
						m.transform.position = m.waypoints[0];
					}
					else
					{
						m.transform.localPosition = m.waypoints[0];
					}
				}

				foreach (HF_AnimationRotate r in ani.rotateAnimations)
				{
					r.transform.eulerAngles = r.startAngle;
				}

				foreach (HF_AnimationScale s in ani.scaleAnimations)
				{
					if (s.sprite == null)
					{
						s.transform.localScale = s.startScale;
					}
					else
					{
						s.sprite.scale = s.startScale;
					}
				}
			}
		}
	}

	/// <summary>
	/// Clicks are ignored while the unlock particle runs. On an enabled pack whose DLC is not Ready
	/// (and that is not "HawaiiBtn"), it reports no connection or no ad-system response and stops.
	/// If neither applies, it refreshes the DLC state and shows the download popup. Otherwise it
	/// opens the pack. On a disabled pack it shows the not-available message (pack 3 or 2) when
	/// notOffered, or tries to buy.
	/// </summary>
	protected override void OnClick(tk2dButton source)
	{
        if (isUnlockAnimationPlaying) return;

        if (enabled)
		{
            if (AdSystemBridge.instance && gameObject.name != "HawaiiBtn" && packDlcState.state != DlcState.Ready)
            {
                Debug.Log("Internet reachibility " + Application.internetReachability);


                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
					HF_UIController.Instance.ShowInfoPopUp("msg_failedConection", HF_UIScreenState.InfoPopUp);
                    return;
                }
                else if (!AdSystemBridge.CommunicatorResponce)
                {
					HF_UIController.Instance.ShowInfoPopUp("msg_AdSystemServerResponceFailed", HF_UIScreenState.InfoPopUp);
                    return;
                }

                packDlcState = AdSystemBridge.instance.UpdateDlc(dlcPackCode.ToString());
                
                HF_UIDownloadDlcPopUp.Show(packDlcState);
            }
            else
			    Activate();
		}
		else
		{
            // For notOffered, packs numbered other than 2 or 3 just return without a message.
            if(notOffered)
            {
                if (number == 3)
                {
					HF_UIController.Instance.ShowInfoPopUp("proposal_pack_asia_not_available", HF_UIScreenState.InfoPopUp);
                }

                if (number == 2)
                {
					HF_UIController.Instance.ShowInfoPopUp("proposal_pack_europe_not_available", HF_UIScreenState.InfoPopUp);
                }
                return;
            }

             BuyPack();
        }
	}

    /// <summary>
    /// Starts the purchase only while the not-bought overlay is showing, and reports whether it
    /// did.
    /// </summary>
    public bool BuyPack()
    {
        if (notBought.activeSelf)
        {
            productPack.PurchaseProduct();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called when productPack reports success. It hides every overlay, plays the buy sound and
    /// spawns the "...Buy" particle. Input and back keys stay blocked until that particle's
    /// onDestroy calls AfterPurchased.
    /// </summary>
    private void OnPurchased()
    {
        HF_Utils.SetActiveAll(active, false);
        
        if (active != null && active.Length > 0)
        {
            HF_Utils.SetActiveAll(active, false);
        }

        if (notAvailable)
        {
            notAvailable.SetActive(false);
        }

        if (notBought)
        {
            notBought.SetActive(false);
        }

		HF_AudioController.Play("ui_buy_successful");
		GameObject buyConfirm = HF_Particles.Spawn("Pack" + name.Replace("Btn", string.Empty) + "Buy", transform);

        if (buyConfirm != null)
        {
            HF_Autodestroy buyConfirmAutodestroy = buyConfirm.GetComponent<HF_Autodestroy>();
            if (buyConfirmAutodestroy)
            {
                buyConfirmAutodestroy.onDestroy += AfterPurchased;
            }

            HF_BlockAll.Activated = true;
            HF_UIController.Instance.AllowBackKeys = false;
        }
    }

    /// <summary>
    /// Unblocks input, hides the overlays again and sends the analytics key from
    /// ConvertToFlurryEventKey. It then refreshes the world map and sends the key picked by the
    /// switch below; names outside the five packs send nothing from that switch.
    /// </summary>
    private void AfterPurchased()
    {

        HF_BlockAll.Activated = false;
        HF_UIController.Instance.AllowBackKeys = true;

        if (active != null && active.Length > 0)
        {
            HF_Utils.SetActiveAll(active, false);
        }

        if (notAvailable)
        {
            notAvailable.SetActive(false);
        }

        if (notBought)
        {
            notBought.SetActive(false);
        }

        if (AdSystemBridge.instance)
        {
            AdSystemBridge.instance.SendEvent(ConvertToFlurryEventKey());
        }


		HF_UIMapController.Instance.RefreshWorldMap();

        string eventKey;
        switch (name)
        {
            case "AmericaBtn":
                eventKey = "BUY_AMERICA_MAINMENU";
                break;
            case "EuropeBtn":
                eventKey = "BUY_EUROPE_MAINMENU";
                break;
            case "AsiaBtn":
                eventKey = "BUY_ASIA_MAINMENU";
                break;
            case "AfricaBtn":
                eventKey = "BUY_AFRICA_MAINMENU";
                break;
            case "AustraliaBtn":
                eventKey = "BUY_AUSTRALIA_MAINMENU";
                break;
            default:
                eventKey = string.Empty;
                break;
        }
        if (eventKey != string.Empty)
            AdSystemBridge.instance.SendEvent(eventKey);
    }

    private void OnPurchaseFailed()
    {

    }

    /// <summary>
    /// Removes itself from the current popup's OnFinish before acting, so each confirmation is
    /// handled once. The map controller unlocks this pack only on success.
    /// </summary>
    protected override void OnUnlockConfirm(bool success)
	{
		HF_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
		if (success)
		{
			HF_UIMapController.Instance.UnlockPack(number);
		}
	}

	/// <summary>
	/// The parameter shadows the field: it is a location index. The location is unlocked under the
	/// map controller's CurrentPack, not under this pack's own number. Returns false and does
	/// nothing when the index is past the end. With fully set, the location is also marked, enabled
	/// and activated.
	/// </summary>
	public bool UnlockLocation(int number, bool fully = false)
	{
		if (number >= locations.Length)
		{
			return false;
		}

        HF_ProfileController.Instance.CurrentProfile.UnlockLocation(HF_UIMapController.Instance.CurrentPack, number);

        if (fully)
		{
			locations[number].unlocked = true;
			locations[number].Enable();
			locations[number].Activate();
		}

		return true;
	}

    /// <summary>
    /// Spawns the "...forSale" particle. When it is destroyed, Disable runs and shows whichever
    /// overlay fits the current state.
    /// </summary>
    public void ShowForSaleAnimation()
    {
        GameObject particle = HF_Particles.Spawn("Pack" + name.Replace("Btn", string.Empty) + "forSale", transform);
        if (particle != null)
        {
            HF_Autodestroy autodestroy = particle.GetComponent<HF_Autodestroy>();
            if (autodestroy)
            {
                autodestroy.onDestroy += Disable;
            }
        }
    }

    /// <summary>
    /// Returns null for any object name other than the five listed packs.
    /// </summary>
    private string ConvertToFlurryEventKey()
    {
        switch (gameObject.name)
        {
            case "AmericaBtn":
                return "BUY_AMERICA_MAINMENU";
            case "EuropeBtn":
                return "BUY_EUROPE_MAINMENU";
            case "AsiaBtn":
                return "BUY_ASIA_MAINMENU";
            case "AfricaBtn":
                return "BUY_AFRICA_MAINMENU";
            case "AustraliaBtn":
                return "BUY_AUSTRALIA_MAINMENU";
        }

        return null;
    }

    /// <summary>
    /// Also handles HF_InAppsController.OnPurchaseSuccess, so each successful purchase re-checks.
    /// It reads the flag stored under the object's name in slot 0 of the Options container; any
    /// nonzero value means bought. Otherwise, if the platform's bought-status map already contains
    /// this object's product type, it stores 1 and saves. That lookup needs an
    /// HF_InAppsProductBehaviour on the same object.
    /// </summary>
    private void CheckForBoughtStatus(HF_InAppsProduct product)
    {
        isBought = Convert.ToBoolean(HF_SaveWrapper.Instance.GetInt(gameObject.name,
             0, HF_SaveController.ContainerType.Options, 0));

        if (gameObject.name == "HawaiiBtn")
            isBought = true;

        if(!isBought && HF_InAppsController.Instance.inAppsInfo.currentPlatform.InAppsTypesBoughtStatus.ContainsKey(GetComponent<HF_InAppsProductBehaviour>().productType))
        {
            isBought = true;
            HF_SaveWrapper.Instance.SetInt(gameObject.name, 1, HF_SaveController.ContainerType.Options, 0);
            HF_ProfileController.Instance.Save();
        }
    }

    /// <summary>
    /// Unlocks the pack through OnUnlockConfirm, then persists the bought flag the same way
    /// CheckForBoughtStatus does.
    /// </summary>
    public void MarkAsBought()
    {
        OnUnlockConfirm(true);
        isBought = true;

        HF_SaveWrapper.Instance.SetInt(gameObject.name, 1, HF_SaveController.ContainerType.Options, 0);
        HF_ProfileController.Instance.Save();
    }
}
