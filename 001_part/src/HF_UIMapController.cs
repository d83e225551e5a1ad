/*
 * Drives the world map of location packs: which packs are open or offered, the active location's
 * background, and the unlock flow that runs after a level is won. UnlockNextLevel unlocks the next
 * level, location or pack. When this object is inactive, it stores the pending work in the current
 * profile instead, and OnEnable replays that work the next time the map is shown. A location
 * unlock plays as a chain: UnlockLocationAnimation, then UnlockLocationAnimationPart2, Part3 and
 * Part4. Each part is started by a particle's destroy callback, a line animation's end event or an
 * Invoke. The shared Instance, CurrentPack, CurrentLocation and CurrentLevel fields tie these
 * steps together.
 */
using System.Collections.Generic;
using UnityEngine;


public class HF_UIMapController : MonoBehaviour
{
	[HideInInspector]
	public const int nAmerica = 1;
	[HideInInspector]
	public const int nEurope = 2;
	[HideInInspector]
	public const int nAsia = 3;
	[HideInInspector]
	public const int nAfrica = 4;
	[HideInInspector]
	public const int nAustralia = 5;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no map is alive.
	/// </summary>
	static public HF_UIMapController Instance;

	public HF_UILocationsPack[] packs;

    [SerializeField]
    public tk2dButton zoomOutButton;
    HF_UIZoomAfterClick zoomAfterClick;

	/// <summary>
	/// CurrentPack, CurrentLocation and CurrentLevel are zero-based indexes into packs,
	/// packs[CurrentPack].locations and that location's levels.
	/// </summary>
	public int CurrentPack;
	int _CurrentLocation = 0;
	public int CurrentLevel = 0;

	public string flagUnlockedSprite;
	public string flagLockedSprite;
	public string flagCompletedSprite;
	public string flagStarSprite;

	[SerializeField]
	Transform backgroundsContainer;

	[SerializeField]
	HF_Animations levelsAnimations;

	/// <summary>
	/// Queue, oldest first, of offer indexes whose creation particle is still playing; TurnOffers
	/// adds to it and OnOfferUnlockAnimationFinished takes from the front.
	/// </summary>
	List<int> OfferUnlockIDs = new List<int> ();

    [SerializeField]
    GameObject[] Offers;

    [SerializeField]
    GameObject[] OfferAiplanes;
	[SerializeField]
	GameObject OfferAirplanesMixed;

    /// <summary>
    /// Pending pack index kept in the profile, so it lasts while this object is inactive; -1 means
    /// nothing is pending, and OnEnable enables the pack and resets it.
    /// </summary>
    int packToEnable
    {
        get
        {
			return HF_ProfileController.Instance.CurrentProfile.PackToEnable;
        }
        set
        {
            HF_ProfileController.Instance.CurrentProfile.PackToEnable = value;
        }
    }

    /// <summary>
    /// Pending pack to complete; -1 means none. OnCutscenePlaybackEnd2 consumes it after the final
    /// cutscene.
    /// </summary>
    int packToComplete
    {
        get
        {
			return HF_ProfileController.Instance.CurrentProfile.PackToComplete;
        }
        set
        {
            HF_ProfileController.Instance.CurrentProfile.PackToComplete = value;
        }
    }

	/// <summary>
	/// Pending location unlock and its pack, both -1 when unset. UnlockNextLevel sets them while
	/// the map is inactive, and OnEnable plays the unlock animation for them.
	/// </summary>
	int unlockLocation
	{
		get
		{
			return HF_ProfileController.Instance.CurrentProfile.LocationToUnlock;
		}
		set
		{
			HF_ProfileController.Instance.CurrentProfile.LocationToUnlock = value;
		}
	}

	int unlockLocationInPack
	{
		get
		{
			return HF_ProfileController.Instance.CurrentProfile.PackForLocationToUnlock;
		}
		set
		{
			HF_ProfileController.Instance.CurrentProfile.PackForLocationToUnlock = value;
		}
	}

    bool initialized = false;
    bool cutscenePlayed = false;
	/// <summary>
	/// Index of the location whose unlock animation is running, set in UnlockLocationAnimation and
	/// reset to -1 in Part2.
	/// </summary>
	public int LocationWithAnimation = -1;

	void AchievementsCheck ()
	{		
		// err stays true only if every level of every location in the current pack has its star
		// target and is not relaxed. Once cleared it is never set again, so the break only skips
		// that location's remaining levels.
		bool err = true;
		foreach (HF_UILocation l in packs[CurrentPack].locations) {
			for (int i=0;i<l.levelsNumber;i++) {
				if (!HF_ProfileController.Instance.CurrentProfile.GetStarTarget(Instance.CurrentPack, l.number, i) || HF_ProfileController.Instance.CurrentProfile.GetRelaxed(Instance.CurrentPack, l.number, i)) {
					err = false;
					break;
				}
			}
		}
		if (err) {
			// FirstPassenger is the fallback, so a pack whose name contains none of the three
			// names marks that achievement.
			HF_AchievementsController.AchievementIDs achievmentID = HF_AchievementsController.AchievementIDs.FirstPassenger;
			if (packs[CurrentPack].name.Contains("America")) {
				achievmentID = HF_AchievementsController.AchievementIDs.AllGoldInAmerica;
			} else
			if (packs[CurrentPack].name.Contains("Europe")) {
				achievmentID = HF_AchievementsController.AchievementIDs.AllGoldInEurope;
			} else
			if (packs[CurrentPack].name.Contains("Asia")) {
				achievmentID = HF_AchievementsController.AchievementIDs.AllGoldInAsia;
			}

			foreach (HF_Achievement a in HF_AchievementsController.Instance.achievements) {
				if (a.ID == achievmentID)
				{
					a.Progress = 1;
				}
			}
		}

        // Standard Mac and PC editions leave the last two packs out of the all-levels check; for
        // example, with 7 packs only packs 0 to 4 are scanned.
        int MaxPack = HF_Constants.edition == HF_Constants.Edition.Mac_Standard || HF_Constants.edition == HF_Constants.Edition.PC_Standard ? packs.Length - 2 :
            packs.Length;

        bool err2 = true;
        for (int CurPack = 0; CurPack < MaxPack; CurPack++)
        {
            foreach (HF_UILocation l in packs[CurPack].locations)
            {
                for (int i = 0; i < l.levelsNumber; i++)
                {
                    // Any level whose score reads -1 clears err2 and ends the scan.
                    if (HF_ProfileController.Instance.CurrentProfile.GetScore(CurPack, l.number, i) == -1)
                    {
                        err2 = false;
                        break;
                    }
                }
            }
            if (!err2)
                break;
        }

        if (err2)
        {
            foreach (HF_Achievement a in HF_AchievementsController.Instance.achievements)
            {
                if (a.ID == HF_AchievementsController.AchievementIDs.AllLevels)
                {
                    a.Progress = 1;
                }
            }
        }
	}

	public int CurrentLocation {
		get { return _CurrentLocation; }
		// Only the background child whose name equals the location's locationName stays active;
		// all other children are switched off. CurrentPack must already point at the right pack,
		// since value indexes that pack's locations.
		set
		{
			_CurrentLocation = value;
			string backName = packs[CurrentPack].locations[value].locationName;
			for (int i=0;i<backgroundsContainer.childCount;i++) {
				GameObject back = backgroundsContainer.GetChild(i).gameObject;
				back.SetActive(back.name == backName);
			}
		}
	}
	
	GameObject levels2 = null;
	
	void Awake ()
	{
		 Instance = this;
        // zoomOutButton must carry an HF_UIZoomAfterClick, because ZoomOutToMap uses it without a
        // check.
        zoomAfterClick = zoomOutButton.GetComponent<HF_UIZoomAfterClick>();
	}

    void OnDestroy()
    {
        Instance = null;
        // Stops a pending ChangeLevels call from the unlock animation.
        this.CancelInvoke();

        if (HF_ProfileController.Instance)
            HF_ProfileController.Instance.ProfileChanged -= Init;
    }

	void Start ()
	{
        HF_ProfileController.Instance.ProfileChanged += Init;

		Init ();        

        initialized = true;       
    
        // Unity's OnEnable runs before Start while initialized is still false, so it returns
        // early; calling it here performs the first real refresh.
        OnEnable();    
	}

	/// <summary>
	/// Each call hooks Deactivate to ButtonPressedEvent once for every pack, including packs whose
	/// parent is inactive, removing the earlier hook first.
	/// </summary>
	void Init ()
	{
        for (int i = 0; i < packs.Length; i++)
        {
            // Packs under an inactive parent keep their state. They are still wired to the
            // zoom-out button below.
            if (packs[i].transform.parent.gameObject.activeSelf)
            {
                bool shouldBeOpen = packs[i].isBought;
                if (shouldBeOpen)
                {
                    packs[i].Enable();
                }
                else
                {
                    // When buying is on, packs 2 and 3 are marked notOffered while pack 1 is not
                    // bought, and left unchanged once it is. RefreshWorldMap later plays their
                    // for-sale animation.
                    if (HF_Constants.IsBuyingOn && (i == 2 || i == 3))
                    {
                        bool islandOpen = packs[1].isBought;
                        if (!islandOpen)
                        {
                            packs[i].notOffered = true;
                        }
                    }
                    else
                    {
                        packs[i].notOffered = false;
                    }

                    packs[i].Disable();
                }
            }

            zoomOutButton.ButtonPressedEvent -= packs[i].Deactivate;
            zoomOutButton.ButtonPressedEvent += packs[i].Deactivate;
        }        
	}

    /// <summary>
    /// Same pass as Init, except open packs get Enable2; it runs at the end of every real OnEnable.
    /// </summary>
    void Init2()
    {
        for (int i = 0; i < packs.Length; i++)
        {
			if (packs[i].transform.parent.gameObject.activeSelf){
	            bool shouldBeOpen = packs[i].isBought;
	            if (shouldBeOpen)
	            {
	                packs[i].Enable2();
	            }
	            else
	            {
	                if (HF_Constants.IsBuyingOn && (i == 2 || i == 3))
	                {
	                    bool islandOpen = packs[1].isBought;
	                    if (!islandOpen)
	                    {
	                        packs[i].notOffered = true;
	                    }
	                }
	                else
	                {
	                    packs[i].notOffered = false;
	                }
	
	                packs[i].Disable();
	            }
			}

            zoomOutButton.ButtonPressedEvent -= packs[i].Deactivate;
            zoomOutButton.ButtonPressedEvent += packs[i].Deactivate;
        }
    }
    
    public void HideBackButton()
    {
        // Transform.Find with a plain name searches direct children only; if the child is missing,
        // nothing happens.
        Transform btn = transform.Find("btn_mainmenu");
        if (btn)
            btn.gameObject.SetActive(false);
    }

    public void ShowBackButton()
    {
        Transform btn = transform.Find("btn_mainmenu");
        if (btn)
            btn.gameObject.SetActive(true);
    }

    public bool UnlockPack(int number)
    {    	
        // Returns false for an index at or past packs.Length. Otherwise the unlock and its
        // animation flag are written to the profile before the pack view is enabled.
        if (number >= packs.Length)
            return false;

		HF_ProfileController.Instance.CurrentProfile.UnlockPack (number);
        HF_ProfileController.Instance.CurrentProfile.SetPackUnlockAnimation(number, true);
        packs[number].Enable();

        return true;
    }

    public bool UnlockLocationInCurrentPack(int number)
    {
        return packs[CurrentPack].UnlockLocation(number, false);
    }

    public bool UnlockLevelInCurrentPackLocation(int number)
    {
        return packs[CurrentPack].locations[CurrentLocation].UnlockLevel(number);
    }

    public void UnlockNextLocation()
    {
        UnlockLocationInCurrentPack(CurrentLocation + 1);
    }

    /// <summary>
    /// Returns only whether the next level was unlocked. When that fails and locationIfLastLevel is
    /// set, it tries the next location. If that also fails, the pack counts as finished: it is
    /// completed now or later, and the following pack opens if the profile has it unlocked. Work
    /// that needs the map runs immediately when this object is active, and is otherwise stored in
    /// the profile for OnEnable.
    /// </summary>
    public bool UnlockNextLevel(bool locationIfLastLevel = false)
    {
        if (HF_UILevelEnd.Instance)
            HF_UILevelEnd.Instance.ShowButtons();

        bool unlockedNext = UnlockLevelInCurrentPackLocation(CurrentLevel + 1);
        if (!unlockedNext && locationIfLastLevel)
        {
            if (!UnlockLocationInCurrentPack(CurrentLocation + 1))
            {
                // While the relax tutorial is pending, the map is not zoomed out here; OnEnable
                // zooms to the tutorial pack instead.
                if (!HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial)
                    ZoomOutToMap();

                if (gameObject.activeSelf)
                {
                    packs[CurrentPack].CompletePack();
                }
                else
                {
                    packToComplete = CurrentPack;
                }
				// The pack is finished in the profile before the next pack's unlock state is
				// checked.
				HF_ProfileController.Instance.CurrentProfile.FinishPack(CurrentPack);
                //unlock pack
				if (CurrentPack < packs.Length - 1 && HF_ProfileController.Instance.CurrentProfile.IsPackUnlocked(CurrentPack + 1))
                {
                    if (gameObject.activeSelf)
                    {
                        packs[CurrentPack + 1].Enable();
                    }
                    else
                    {
                        packToEnable = CurrentPack + 1;
                    }
                }
				
                   
                HF_UILevelEnd.Instance.HideButtons();
                HF_UIController.Instance.ShowBtnContinue();
                HF_UIController.Instance.AllowBackKeys = false;
            }
            else if (gameObject.activeSelf)
            {
                if (HF_UILevelEnd.Instance)
                {
                    HF_UILevelEnd.Instance.HideButtons();
                }

                HF_UIController.Instance.ShowBtnContinue();
                HF_UIController.Instance.AllowBackKeys = false;
                UnlockLocationAnimation(CurrentLocation + 1, CurrentPack);
            }
            else
            {
                HF_UILevelEnd.Instance.HideButtons();
                HF_UIController.Instance.ShowBtnContinue();
                HF_UIController.Instance.AllowBackKeys = false;

                unlockLocation = CurrentLocation + 1;
                unlockLocationInPack = CurrentPack;
            }
        }
			// Achievements are checked on every call, whichever branch ran.
			AchievementsCheck ();
        return unlockedNext;
    }

    public bool IsLastLevel()
    {
        // Levels are counted from zero; a location with 5 levels is on its last level when
        // CurrentLevel is 4.
        return packs[CurrentPack].locations[CurrentLocation].levelsNumber - 1 == CurrentLevel;
    }

	public bool IsLastLocation()
	{
		return packs[CurrentPack].locations.Length - 1 == CurrentLocation;
	}

    public void StartNextLevel()
    {
        if (!IsLastLevel())
        {
            // If a buy window or offer appears, the click on the next level is deferred to
            // OnPostShow. The open window list is cleared there first, and the level ends either
            // way before the return.
            if (HF_UIBuyManager.Instance.TryShowBuyWindow(-1 ) || HF_OfferTriggerManager.Instance.CanBeTriggered())
            {
                HF_UIBuyManager.Instance.OnPostShow += () => 
                    {
                        HF_UIAnimatingWindow.windows.Clear();
                        packs[CurrentPack].locations[CurrentLocation].levels[CurrentLevel + 1].SimulateClick();
                    };

                HF_GameController.Instance.EndLevel(true, true, true);
                return;
            }

            HF_GameController.Instance.EndLevel(true, true, true);
            packs[CurrentPack].locations[CurrentLocation].levels[CurrentLevel + 1].SimulateClick();
            return;
        }
        else
        {
            // cutscene
            if (HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()))
            {
                // The upgrades pop-up's sprite collections are unloaded before the pop-up object
                // is destroyed.
                HF_SpriteCollectionUnloader.UnloadUpgradeCollections(HF_GameController.Instance.Game.transform.GetChild(0).gameObject);
				DestroyImmediate(HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()).gameObject);
            }
			// On the pack's last location, the final cutscene at index 21 plays once. Its name is
			// the pack name without "Btn" plus "CutsceneFinal"; for example, a pack named
			// EuropeBtn loads EuropeCutsceneFinal.
			if (IsLastLocation() && !HF_ProfileController.Instance.CurrentProfile.IsCutscenePlayed(Instance.CurrentPack, 21))
			{
				HF_UIController.Instance.HideAchievements();
				HF_GameController.Instance.LoadCutscene(packs[CurrentPack].name.Replace("Btn", string.Empty) + "CutsceneFinal", Instance.CurrentPack, 21, OnCutscenePlaybackEnd);
			}
			else
			{
				HF_GameController.Instance.EndLevel(true, true, true);
				// Menu music is restarted only when it is not already playing.
				if (HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic))
				{
					HF_AudioController.Instance.StopMusic();
					if (HF_UIController.Instance)
						HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true);
				}
			}
        }
    }
	
	public void OnCutscenePlaybackEnd ()
	{
		// OnEnable reads this flag to skip reloading the final cutscene when a pack completion is
		// pending.
		cutscenePlayed = true;
		HF_GameController.Instance.EndLevel (true, true, true);
	}

    /// <summary>
    /// Returns true whenever the pack index is below packs.Length, whatever the pack's own
    /// UnlockLocation reports, and the unlock sound always plays.
    /// </summary>
    public bool UnlockLocation(int pack, int location)
    {
        if (pack >= packs.Length)
            return false;
        
        packs[pack].UnlockLocation(location, false);
        HF_AudioController.Play("menu_new_location");

        return true;
    }

    /// <summary>
    /// Checks only that the pack and location indexes are below their array lengths before asking
    /// the location to unlock the level.
    /// </summary>
    public bool UnlockLevel(int pack, int location, int level)
    {
        if (pack >= packs.Length)
            return false;

        HF_UILocationsPack tempPack = packs[pack];

        if (location >= tempPack.locations.Length)
            return false;

        return tempPack.locations[location].UnlockLevel(level);
    }

	public void RedrawLocationFlag()
	{
		// The last location of a pack keeps its flag image.
		if (!IsLastLocation())
		{
			packs[CurrentPack].locations[CurrentLocation].SetFlagImage(true);
		}
	}

    void OnEnable()
    {
        // Returns early before Start has run, while the upgrades pop-up exists, or while the game
        // is exiting to the menu. No pending work is consumed in those cases.
        if (!initialized)
        {
            return;
        }

        if (HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()))
        {
            return;
        }

		if (HF_GameController.Instance.exitingToMenu)
		{
			return;
		}

        if (packToEnable != -1)
        {
            packs[packToEnable].Enable();
            packToEnable = -1;
        }

        // A pending pack completion waits for the final cutscene unless it has already played.
        if (packToComplete != -1)
        {
			if (cutscenePlayed || HF_ProfileController.Instance.CurrentProfile.IsCutscenePlayed(Instance.CurrentPack, 21))
			{
				OnCutscenePlaybackEnd2 ();
			}
			else
			{
				HF_GameController.Instance.LoadCutscene(packs[packToComplete].name.Replace("Btn", string.Empty) + "CutsceneFinal", packToComplete, 21,
                                                	    OnCutscenePlaybackEnd2);
			}
        }
    
        // If the next location is already unlocked, the stored pending unlock is dropped, so its
        // animation does not play again.
        if (CurrentLocation + 1 < packs[CurrentPack].locations.Length)
        {
            HF_UILocation l = packs[CurrentPack].locations[CurrentLocation + 1];
            if (l.unlocked)
            {
                unlockLocation = -1;
                unlockLocationInPack = -1;
            }
        }

		if (HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial )
		{
			HF_UILocationsPack pack = packs[HF_ProfileController.Instance.CurrentProfile.RelaxTutorialPack];
            
			pack.ZoomAndEnable();
			pack.Activate();
		}

        // After the animation starts, the pending location unlock is reset and saved at once, so
        // it runs only once.
        if (unlockLocation != -1)
        {
            UnlockLocationAnimation(unlockLocation, unlockLocationInPack);
            unlockLocation = -1;
            unlockLocationInPack = -1;
            HF_ProfileController.Instance.Save();
        }
        Transform tranTutorial = transform.FindChild("_tutorial");
        if (tranTutorial != null) {
        	// The tutorial object stays visible until the cutscene of the first location of pack 0
        	// has played.
        	tranTutorial.gameObject.SetActive(!HF_ProfileController.Instance.CurrentProfile.PackSaveDatas[0].LocationSaveDatas[0].CutscenePlayed);
        }
        TurnOffers();
        Init2 ();    
    }

	private void OnCutscenePlaybackEnd2()
	{
		// packToComplete must still hold a valid index here; it and the cutscene flag are reset
		// afterwards.
		packs[packToComplete].CompletePack();
		packToComplete = -1;
		cutscenePlayed = false;
	}

    public void TurnOfferAiplanesOff(int i)
    {
        OfferAiplanes[i].SetActive(false);
		OfferAirplanesMixed.SetActive(false);
    }

    public void ZoomOutToMap()
    {
        // The simulated click fires ButtonPressedEvent, which Init wired to every pack's
        // Deactivate, before the zoom and the current pack's own Deactivate.
        zoomOutButton.SimulateClick();
        zoomAfterClick.Zoom(true);
         
        packs[CurrentPack].Deactivate(null);
    }

    public void TurnOffers()
    {
        // Offers[i] belongs to packs[i + 4], so packs needs at least Offers.Length + 4 entries. b
        // stays true only while every unbought pack's offer is unlocked; bought packs do not clear
        // it.
        bool b = true;
		for (int i = 0; i < Offers.Length; i++)
        {
			if (!packs[i + 4].isBought)
			{
				bool tOffered = HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(i);

				// The first time an offer is seen unlocked, its animation flag is set and a
				// particle plays. Its name is the offer name without underscores plus
				// "OfferCreate"; for example, Sea_Pack becomes SeaPackOfferCreate. The offer and
				// airplane stay as they are until the particle's destroy callback shows them and
				// saves the profile.
				if (tOffered && !HF_ProfileController.Instance.CurrentProfile.GetOfferUnlockedAnimation(i))
				{
					HF_ProfileController.Instance.CurrentProfile.SetOfferUnlockedAnimation(i, true);
					GameObject effect = HF_Particles.Spawn(Offers[i].name.Replace("_", string.Empty) + "OfferCreate", Offers[i].transform.parent, true);
					if (effect != null)
					{
						HF_Autodestroy d = effect.GetComponent<HF_Autodestroy>();
						if (d)
						{
							d.onDestroy += OnOfferUnlockAnimationFinished;
							d.onDestroy += HF_ProfileController.Instance.Save;
						}

						OfferUnlockIDs.Add(i);
					}
				}
				else
				{
					Offers[i].SetActive(tOffered);
					OfferAiplanes[i].SetActive(tOffered);
				}

				if (!tOffered)
				{
					b = false;
				}
			}
			else
			{
				// A bought pack marks its offer as unlocked and animated, so it never plays the
				// creation effect.
				HF_ProfileController.Instance.CurrentProfile.SetOfferUnlocked(i, true);
				HF_ProfileController.Instance.CurrentProfile.SetOfferUnlockedAnimation(i, true);
				packs[i + 4].Enable();
			}
		}

		OfferAirplanesMixed.SetActive(b);
    }

    public void RefreshWorldMap()
    {
        // Packs 2 and 3 flagged notOffered by Init show their for-sale animation once pack 1 is
        // bought. Clearing the flag keeps it from playing twice.
        bool islandOpen = packs[1].isBought;

        if (islandOpen)
        {
            if (packs[2].notOffered)
            {
                packs[2].ShowForSaleAnimation();
				packs[2].notOffered = false;
            }
            if (packs[3].notOffered)
            {
                packs[3].ShowForSaleAnimation();
				packs[3].notOffered = false;
            }
        }

    }

	public bool CanPackBeOpened(int packIndex){
		// Packs 1, 4 and 5 need pack 0 finished, and packs 2 and 3 need pack 1 finished. Any other
		// index, including 0, logs an error and returns false.
		switch (packIndex) {
			case 1:
			case 4:
			case 5:
			if (HF_ProfileController.Instance.CurrentProfile.IsPackFinished(0))
				return true;
			return false;
			case 2:
			case 3:
			if (HF_ProfileController.Instance.CurrentProfile.IsPackFinished(1))
				return true;
			return false;
			default:
			Debug.LogError("packIndex not supported!!!");
					break;
			}
		return false;
	}

    void OnOfferUnlockAnimationFinished()
    {
		// Reveals the oldest queued offer and its airplane. Its first HF_UILocationsPack, searched
		// among inactive children too, is disabled before the index leaves the queue.
		Offers[OfferUnlockIDs[0]].SetActive(true);
		Offers[OfferUnlockIDs[0]].GetComponentsInChildren<HF_UILocationsPack>(true)[0].Disable();
		OfferAiplanes [OfferUnlockIDs [0]].SetActive (true);
		OfferUnlockIDs.RemoveAt(0);

		bool b = true;
		// Mixed airplanes appear only when the profile shows every offer unlocked.
		for (int i = 0; i < Offers.Length; i++)
		{
			if (!HF_ProfileController.Instance.CurrentProfile.GetOfferUnlocked(i))
			{
				b = false;
				break;
			}
		}

		OfferAirplanesMixed.SetActive(b);
    }

    /// <summary>
    /// Part one of the location unlock. It opens the pack, sets HF_BlockAll.Activated (cleared in
    /// Part4), marks the previous location with a star or completed particle, and hides the next
    /// location's line. unlockLocation must be at least 1, since the previous location is read. The
    /// later parts run only through the particle's destroy callback.
    /// </summary>
    void UnlockLocationAnimation(int unlockLocation, int unlockPack)
	{
		HF_UILocationsPack newPack = packs[unlockPack];
		newPack.gameObject.GetComponent<tk2dButton>().SimulateClick();
        HF_BlockAll.Activated = true;
		HF_UILocation previousLocation = newPack.locations[unlockLocation - 1];

		previousLocation.Activate();
				newPack.locations[unlockLocation].ButHideLineAnyway();
		bool star = previousLocation.IsStarTargetReached();

		// For example, a reached star target gives LocationEndParticleStar, and otherwise
		// LocationEndParticleNoStar.
		string particlesName = "LocationEndParticle";
		if (star)
		{
			particlesName += "Star";
			previousLocation.active_star.SetActive(true);
		}
		else
		{
			particlesName += "NoStar";
			previousLocation.active_completed.SetActive(true);
		}
		GameObject effect = HF_Particles.Spawn(particlesName, previousLocation.transform, true);

		if (effect != null)
		{
			HF_Autodestroy d = effect.GetComponent<HF_Autodestroy>();
			if (d) d.onDestroy += UnlockLocationAnimationPart2;
		}

        HF_UILocationMarksController.Instance.Deactivate();
        packs[unlockPack].locations[CurrentLocation + 1].line.SetActive(false);

		LocationWithAnimation = CurrentLocation + 1;
	}

	void UnlockLocationAnimationPart2()
    {
		LocationWithAnimation = -1;
		HF_UILocation location = packs[CurrentPack].locations[CurrentLocation + 1];
        location.line.SetActive(true);
        
		HF_Animations d = location.line.GetComponent<HF_Animations> ();
		// 0.5 seconds is used when the line has no HF_Animations. Otherwise its length sets the
		// level animations' end time, and its end event starts Part3.
		float linetime = 0.5f;
		if (d) {
            d.Play();
			linetime = d.GetTime();
			d.OnAnimationsEnd += UnlockLocationAnimationPart3;
		}

		levelsAnimations.moveAnimations [0].endTime = linetime;
		levelsAnimations.alphaAnimations [0].endTime = linetime;

		// Only one copy of the level animations exists at a time; an earlier copy is destroyed
		// first.
		if (levels2 != null)
			Destroy (levels2);

		// The copy sits 2000 units away on z, and its colliders are disabled so it cannot be
		// clicked. Its first move waypoints and alpha values are swapped below, so it plays the
		// opposite move and fade of the original.
		levels2 = Instantiate (levelsAnimations.gameObject, levelsAnimations.transform.position - new Vector3(0, 0, 2000), Quaternion.identity) as GameObject;
		levels2.transform.parent = levelsAnimations.transform.parent;
		levels2.transform.localScale = new Vector3 (1, 1, 1);

		BoxCollider[] s = levels2.GetComponentsInChildren<BoxCollider> ();
		foreach(var b in s)
			b.enabled = false;

        HF_UILocationMarksController.Instance.Deactivate();

		levelsAnimations.transform.localPosition = levelsAnimations.moveAnimations [0].waypoints [0];

		HF_Animations a2 = levels2.GetComponent<HF_Animations> ();
		Vector2 tempVec = a2.moveAnimations [0].waypoints [0];
		a2.moveAnimations [0].waypoints [0] = a2.moveAnimations [0].waypoints [1];
		a2.moveAnimations [0].waypoints [1] = tempVec;

		float tempFl = a2.alphaAnimations [0].startAlpha;
		a2.alphaAnimations [0].startAlpha = a2.alphaAnimations [0].endAlpha;
		a2.alphaAnimations [0].endAlpha = tempFl;

		a2.alphaAnimations [0].sprites = levels2.GetComponentsInChildren<tk2dSprite> ();

		// The location switches halfway through the line animation; a line lasting 1.2 seconds
		// calls ChangeLevels after 0.6 seconds.
		Invoke ("ChangeLevels", linetime / 2.0f);

		levelsAnimations.alphaAnimations [0].sprites = levelsAnimations.GetComponentsInChildren<tk2dSprite> ();
		levelsAnimations.Play ();
		a2.Play ();
    }

    void ChangeLevels()
    {
        // Activates the location after CurrentLocation while the two level animations cross.
        HF_UILocation l = packs[CurrentPack].locations[CurrentLocation + 1];
        if (l!= null)
        {
            l.Activate();
            HF_UILocationMarksController.Instance.Deactivate();
        }
    }

    void UnlockLocationAnimationPart3()
    {
        HF_UILocation currentLevel = packs[CurrentPack].locations[CurrentLocation];

        HF_Animations a = currentLevel.line.GetComponent<HF_Animations>();
        if (a)
        {
            // This removes its own handler, so a replay of the line animation does not run this
            // part again.
            a.OnAnimationsEnd -= UnlockLocationAnimationPart3;
        }

        currentLevel.Activate();

		GameObject effect = HF_Particles.Spawn("LocationNewGreyToBlue", currentLevel.transform, true);

		if (effect != null)
		{
			HF_Autodestroy d = effect.GetComponent<HF_Autodestroy>();
			if (d) d.onDestroy += UnlockLocationAnimationPart4;
		}

        // The location is marked unlocked and the copy is destroyed; Part4 runs when the
        // LocationNewGreyToBlue particle is destroyed.
        currentLevel.unlocked = true;

		if (levels2 != null)
			Destroy (levels2);
    }

    void UnlockLocationAnimationPart4()
    {
        // Finishes the unlock with the flag set to true and releases the input block set in part
        // one.
        packs[CurrentPack].UnlockLocation(CurrentLocation, true);

        HF_BlockAll.Activated = false;
    }
}
