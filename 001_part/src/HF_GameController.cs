/*
 * Runs the game's top-level flow as a scene singleton: it waits for the language buttons to load
 * and then opens the main menu or the account screen, loads a location's upgrades screen or a
 * playable level behind the loading screen, ends levels and books their results into the current
 * profile, and loads cutscenes and DLC asset bundles. StartLevel and PreloadLocation subscribe a
 * one-shot handler to the loading screen's OnLoadingShowed and then show the screen. That handler
 * removes itself and starts a coroutine. The coroutine takes the location from an additive
 * streamed scene or from the current pack's bundle, parents it under the Game object and calls
 * LoadingDone. The State property is the shared switch: Game makes StartLevel do nothing, Menu
 * makes a non-forced EndLevel return early, and leaving Pause notifies listeners and the ad
 * system. Event subscriptions taken in Start are released in OnDestroy.
 */
using adsystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only one instance is tracked, because every Awake overwrites the static Instance, so another
/// controller in the same scene would replace this one.
/// </summary>
public class HF_GameController : MonoBehaviour
{
    /// <summary>
    /// Loaded once in Start from Resources. The cast with "as" leaves it null if the prefab path
    /// finds nothing or holds no GameObject.
    /// </summary>
    [HideInInspector]
    public GameObject FailUsingEffect;

    /// <summary>
    /// Raised by the State setter when the state leaves Pause, just before the ad system is told to
    /// resume.
    /// </summary>
    public System.Action OnUnpause;
    /// <summary>
    /// The State setter never invokes this. On entering Pause it only checks for a subscriber, and
    /// it pauses the ad system only when one exists.
    /// </summary>
    public System.Action OnPause;
    /// <summary>
    /// Invoked once per frame from LateUpdate while any handler is attached.
    /// </summary>
    public System.Action CheckSound;


    public static HF_GameController Instance { get; private set; }

    private GameState _state;
    public bool cursorOn = false;

    private bool _escapePressed = false;

    [HideInInspector]
    public bool exitingToMenu = false;
    public System.Action OnLevelRestart;
    /// <summary>
    /// Set from the level argument, for example "Level 3". OnStartLvlLoadingShowedCoroutine joins
    /// it into a Resources path, so it must match a level asset's file name.
    /// </summary>
    public string CurrentLevelName;
    /// <summary>
    /// Must contain "Location", because OnStartLvlLoadingShowedCoroutine cuts the name at the last
    /// occurrence to build the level path. Without it, LastIndexOf returns -1 and Remove throws.
    /// </summary>
    public string CurrentLevelLocation;
    /// <summary>
    /// Parent of the loaded location. The code assumes child 0 is the current location when it
    /// unloads sprite collections and when it compares names.
    /// </summary>
    [SerializeField]
    private GameObject _game;
    [HideInInspector]
    public bool lastLevelGood;
    /// <summary>
    /// Counts failed levels outside relax mode. The setter reacts only when the value equals
    /// exactly 3, so a fourth or fifth loss shows nothing new.
    /// </summary>
    private int _losingInRow = 0;
    public bool CheatsOn = false;
    /// <summary>
    /// True only while OnDestroyLocation runs, which is synchronous, so other code can only see it
    /// as true from calls made during that teardown.
    /// </summary>
    public bool isDestroyingLocation = false;
    private string result;
    public System.Action OnLoadLevel;
    /// <summary>
    /// True only during RestartLevel. Handlers reached from it, such as OnLevelRestart subscribers,
    /// StartLevel and the UI state changes, can read it to tell a restart apart.
    /// </summary>
    public bool restartingLevel = false;
    /// <summary>
    /// Set while TryUnlockNext runs, so StartTryUnlockNext does not unlock a level at the same
    /// time.
    /// </summary>
    private bool isTryUnlockNextRunning = false;
    /// <summary>
    /// Set by loadCutscene and cleared by CutSceneFinished, or at once when no cutscene object is
    /// found. TryUnlockNext waits on it before unlocking.
    /// </summary>
    public bool isCutscenePlaying = false;
    public GameObject[] timersForOffers;
    private bool useManualDLC;
    
    void Awake()
    {
        // Set before any Start runs, so other components can use Instance from their own Start.
        Instance = this;

        CheatsOn = false;
    }

    void OnDestroy()
    {
        // Instance is cleared first. Each singleton below is checked before it is used, because
        // during scene teardown they may already be destroyed.
        Instance = null;
        StopAllCoroutines();
        CancelInvoke();

        HF_Particles.ClearAll();
        
        if (HF_AudioController.Instance)
            HF_AudioController.Instance.KillAllSounds();

        if (HF_UIController.Instance)
        {
            HF_UIController.Instance.OnLevelChoosed -= StartLevel;
            HF_UIController.Instance.OnResultMenuPressed -= OnMenuButton;
            HF_UIController.Instance.OnResultContinuePressed -= OnContinue;
        }

        if (HF_LevelController.Instance != null)
        {
            HF_LevelController.Instance.OnLevelEnded -= OnTimerEnd;
        }

        if (HF_LoadingScreen.Instance)
        {
            // Both loading handlers are removed because either may still be attached if this
            // object is destroyed while the loading screen is up. Removing a handler that is not
            // attached does nothing.
            HF_LoadingScreen.Instance.OnLoadingShowed -= OnLoadingShowed;
            HF_LoadingScreen.Instance.OnLoadingShowed -= OnStartLvlLoadingShowed;
        }
    }

    
    public GameState State
    {
        get { return _state; }
        set
        {
            // Tests the old state before assignment, so the achievement history is cleared on
            // every change that leaves Menu, and also when Menu is set again.
            if (_state == GameState.Menu)
            {
                HF_AchievementsController.Instance.History.Clear();
            }

            // The unpause notice runs only when there is an OnUnpause subscriber. In that case
            // OnUnpause runs first and the ad system is resumed after it.
            if (_state == GameState.Pause && value != GameState.Pause && OnUnpause != null)
            {
                OnUnpause();
                adsystem.AdSystem.OnApplicationPause(false);
            }
            else if (_state != GameState.Pause && value == GameState.Pause && OnPause != null)
            {
                adsystem.AdSystem.OnApplicationPause(true);
            }
            
            _state = value;
            // Entering Menu, including re-entering it, clears particles, stops all sounds and
            // hides the tutorial window. Sounds meant for the results screen must therefore be
            // played after the state change.
            if (_state == GameState.Menu)
            {
                HF_Particles.ClearAll();

                HF_AudioController.Instance.KillAllSounds();

                if (HF_UITutorialInfoWindow.Instance)
                    HF_UITutorialInfoWindow.Instance.Hide();
            }
        }
    }

    public bool EscapePressed
    {
        get { return _escapePressed; }
        set { _escapePressed = value; }
    }


    public GameObject Game
    {
        get
        {
            return _game;
        }
    }

    public int LosingInRow
    {
        get
        {
            return _losingInRow;
        }

        set
        {
            _losingInRow = value;
            // Shows the relax-mode offer only outside relax mode, only on the third loss in a row,
            // and only once per profile, because the GameOverThree flag is set right after.
            if (!IsRelaxMode && _losingInRow == 3 && !HF_ProfileController.Instance.CurrentProfile.GameOverThree)
            {
                // OnRelaxPopUp is the answer callback. It removes itself from
                // HF_UIPopUpBase.Instance.OnFinish after it runs, so it handles one answer.
                HF_UIController.Instance.ShowInfoPopUp(HF_LocalizationController.Instance.Losing3RelaxLbl, HF_UIScreenState.YesNoPopUp, OnRelaxPopUp, "btn_switch", "proposal_no");
                HF_ProfileController.Instance.CurrentProfile.GameOverThree = true;
            }
        }
    }

    public void OnRelaxPopUp(bool t)
    {
        // The answer is written straight into easyMode, so a no answer also turns relax mode off
        // if it was on.
        HF_ProfileController.Instance.CurrentProfile.easyMode = t;
        if (HF_ProfileController.Instance.ProfileChanged != null)
            HF_ProfileController.Instance.ProfileChanged();
        HF_UIPopUpBase.Instance.OnFinish -= OnRelaxPopUp;
    }

    public bool IsRelaxMode
    {
        get
        {
            return HF_ProfileController.Instance.CurrentProfile.easyMode;
        }
    }

    public bool IsFirstLevel
    {
        get
        {
            // SelectedLevelNumber is zero-based, so this is the first level, shown as Level 1, of
            // the first-launch tutorial location.
            return HF_UILevel.SelectedLevelNumber == 0 && HF_UILevel.SelectedLocation == HF_Constants.FirstLaunchTutorialLocationName;
        }
    }

    public bool IsFirstLaunchOfFirstLevel
    {
        get
        {
            // Adds the profile flag to IsFirstLevel. EndLevel clears that flag once this level's
            // target is reached.
            if (HF_UILevel.SelectedLevelNumber == 0 && HF_UILevel.SelectedLocation == HF_Constants.FirstLaunchTutorialLocationName &&
                HF_ProfileController.Instance.CurrentProfile.IsFirstLaunchOfFirstLevel)
            {
                return true;
            }

            return false;
        }
    }

    void Start()
    {
        FailUsingEffect = Resources.Load(HF_Constants.PathToFailUsingEffectPrefab, typeof(GameObject)) as GameObject;

        // Each of these subscriptions is removed in OnDestroy. Adding a new one here needs a
        // matching removal there, or a destroyed controller keeps receiving events.
        HF_UIController.Instance.OnLevelChoosed += StartLevel;
        HF_LevelController.Instance.OnLevelEnded += OnTimerEnd;
        HF_UIController.Instance.OnResultMenuPressed += OnMenuButton;
        HF_UIController.Instance.OnResultContinuePressed += OnContinue;

        HF_LevelController.Instance.Points = 0;
        if (HF_ProfileController.Instance.CurrentProfile && HF_ProfileController.Instance.CurrentProfile.Exists)
            HF_ProfileController.Instance.CurrentProfile.Balance = HF_ProfileController.Instance.CurrentProfile.Balance;

        // Back keys stay off until OnDefaultMenu has chosen the first screen, and it turns them
        // back on when it ends.
        HF_UIController.Instance.AllowBackKeys = false;

        SetupDlcs();

        // Coroutines cannot start on an inactive GameObject, which is why every StartCoroutine
        // call in this class is guarded this way.
        if (gameObject.activeInHierarchy)
            StartCoroutine(OnDefaultMenu());

        AdSystemBridge.isCallBacksActive = true;

        HF_UISubscribePopUp.CheckAndShowSubscribeMessage();
    }

    IEnumerator OnDefaultMenu()
    {
        // Polls once per frame with no timeout until the language buttons exist and report
        // isLoaded.
        while (!HF_LanguageButtonsCreator.Instance || !HF_LanguageButtonsCreator.Instance.isLoaded)
        {
            yield return null;
        }

        // A profile with an account opens the main menu. Without one, the account popup opens
        // together with the profile screen.
        if (HF_ProfileController.Instance.HasAccount())
        {
            HF_UIController.Instance.CurrentState = HF_UIScreenState.MainMenu;
            
        }
        else
        {
            HF_UIController.Instance.CurrentState = HF_UIScreenState.AccountsPopUp;
            HF_ProfileController.Instance.OnProfileScreenButton(null);

        }

        HF_UIController.Instance.AllowBackKeys = true;
    }

    public void OnDestroyLocation()
    {
        isDestroyingLocation = true;
        // Children are first copied to a list so the hierarchy is not changed while it is being
        // walked.
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (Transform child in _game.transform)
        {
            toDestroy.Add(child.gameObject);
        }
        toDestroy.ForEach(child =>
        {
            Destroy(child.gameObject);
        });
        toDestroy.Clear();
        toDestroy = null;

        // Destroy is deferred to the end of the frame, so child 0 is still the old location here
        // and its sprite collections can be unloaded. GetChild(0) throws if _game has no children.
        HF_SpriteCollectionUnloader.UnloadCollections(_game.transform.GetChild(0).gameObject);

        // A collection followed by UnloadUnusedAssets releases the textures and other assets that
        // only the destroyed location referenced.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        isDestroyingLocation = false;
    }

    public void PreloadLocation()
    {
        // The handler is attached before Show, so it is not missed if Show raises the event at
        // once.
        HF_LoadingScreen.Instance.OnLoadingShowed += OnLoadingShowed;
        HF_LoadingScreen.Instance.Show();
    }

    private void OnLoadingShowed()
    {
        HF_LoadingScreen.Instance.OnLoadingShowed -= OnLoadingShowed;

        // Any earlier upgrades screen is removed from the UI root, because LoadUpgrades moves the
        // new one there under the same name.
        Transform upgPopUp = HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString());

        if (upgPopUp != null)
            Destroy(upgPopUp.gameObject);

        if (gameObject.activeInHierarchy)
            StartCoroutine(LoadUpgrades(HF_UILevel.SelectedLocation + "Location", "Level " + (HF_UILevel.SelectedLevelNumber + 1)));
    }

    IEnumerator LoadUpgrades(string location, string level)
    {
        // Waits for the loading animation to finish before the heavy loading starts.
        yield return new WaitForSeconds(HF_Constants.LoadingAnimationDuration);

        CurrentLevelLocation = location;
        CurrentLevelName = level;

        Transform loc;
        Transform scr;
        // A location built into the player is loaded as an additive scene. Otherwise it comes from
        // the current pack's DLC bundle.
        if (Application.CanStreamedLevelBeLoaded(location))
        {
            AsyncOperation async = Application.LoadLevelAdditiveAsync(CurrentLevelLocation);
            yield return async;

            // The additive scene's root is tagged "Respawn". Its first child is the location,
            // which is moved under _game before the wrapper is destroyed.
            GameObject res = GameObject.FindGameObjectWithTag("Respawn");
            loc = res.transform.GetChild(0);
            loc.parent = _game.transform;
            // Location sounds are called with false here, for the upgrades screen, and with true
            // in LoadLevel when play starts.
            loc.GetComponent<HF_LocationSounds>().OnPlay(false);
            DestroyImmediate(res);
            res = null;

            scr = loc.FindChild(HF_UIScreenState.UpgradesPopUp.ToString());

            // The upgrades screen is hidden while IsLevelWithNoUpgrades holds.
            scr.gameObject.SetActive(!IsLevelWithNoUpgrades());
        }
        else
        {
            // loadBundle puts the pack's bundle into tk2dSystem.currentAssetBundle, and the
            // location prefab is read from there by name.
            yield return StartCoroutine(loadBundle());

            AssetBundleRequest async = null;
            async = tk2dSystem.currentAssetBundle.LoadAsync(CurrentLevelLocation, typeof(GameObject));
            yield return async;
            loc = ((GameObject)Instantiate(async.asset)).transform;
            loc.parent = _game.transform;
            loc.GetComponent<HF_LocationSounds>().OnPlay(false);
            scr = loc.FindChild(HF_UIScreenState.UpgradesPopUp.ToString());

            scr.gameObject.SetActive(!IsLevelWithNoUpgrades());
            
            // Unload(false) frees the bundle file but keeps the instance and the assets it already
            // uses.
            tk2dSystem.currentAssetBundle.Unload(false);
        }

        yield return new WaitForSeconds(0.5f);
        //тутор на первом уровне
        if (HF_Constants.FirstLaunchTutorialLocationName == HF_UILevel.SelectedLocation && !IsLevelWithNoUpgrades())
        {
            Transform tutorial = scr.FindChild("_tutorial");

            // The tutorial hint is shown only in the first-launch tutorial location, only when the
            // upgrades screen is visible, and only while the profile cannot yet buy the first
            // upgrade.
            if (tutorial != null && !HF_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade)
            {
                tutorial.gameObject.SetActive(true);
            }
        }

        // Moving the upgrades screen under the UI root keeps it alive when OnDestroyLocation later
        // destroys the children of _game. OnLoadingShowed and EndLevel look for it there by name.
        scr.parent = HF_UIController.Instance.transform;

        if (!HF_Constants.IsBuyingOn)
        {
            loc = scr.FindChild("btn_buypts");
            if (loc != null)
            {
                loc.gameObject.SetActive(false);
            }
         
        }
        loc = null;

        GC.Collect();
        Resources.UnloadUnusedAssets();
       
        // Only the upgrades screen is used after this. The location under _game is destroyed and
        // loaded again by the level start.
        HF_LoadingScreen.Instance.LoadingDone();

        
    }

    void OnStartLvlLoadingShowed()
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(OnStartLvlLoadingShowedCoroutine());
    }

    IEnumerator OnStartLvlLoadingShowedCoroutine()
    {
        // The handler removes itself in its first step, so later uses of the loading screen do not
        // restart a level.
        HF_LoadingScreen.Instance.OnLoadingShowed -= OnStartLvlLoadingShowed;

        HF_UIController.Instance.AllowKeyUsing = false;

        // State becomes Game before loading, so a second StartLevel during loading returns early.
        State = GameState.Game;
        HF_UIController.Instance.CurrentState = HF_UIScreenState.HUD;

        HF_LevelController.Instance.Reset();

        bool isNewLocation = false;
        // Any location left from the upgrades screen or from an earlier level is destroyed before
        // the playable copy is loaded.
        if (_game.transform.childCount > 0)
        {
            isNewLocation = (_game.transform.GetChild(0).name.Contains(CurrentLevelLocation));
            OnDestroyLocation();
        }

        // Example: "ForestLocation" with "Level 3" gives the path "Levels/Forest/Level 3".
        string locationName = CurrentLevelLocation.Remove(CurrentLevelLocation.LastIndexOf("Location"));
        string path = "Levels/" + locationName + "/" + CurrentLevelName;
        TextAsset levelText = Resources.Load(path) as TextAsset;
        // A missing level asset makes Resources.Load return null and the next line throw; a text
        // that fails to parse stops loading with the loading screen still showing.
        HF_Level newLevel = HF_Level.LoadFromText(levelText.text);
        if (newLevel != null)
            HF_LevelController.Instance.Level = newLevel;
        else
        {
            yield break;
        }

        if (gameObject.activeInHierarchy)
            StartCoroutine(LoadLevel(CurrentLevelLocation, CurrentLevelName));
    }

    public void StartLevel(string location, string level)
    {
        // Ignored while a level is running. RestartLevel sets Menu first so that it can call this.
        if (State == GameState.Game)
            return;
        
        CurrentLevelName = level;
        CurrentLevelLocation = location;
        HF_WaypointsController.Instance.NextWaypoint = 2;
        // The level loads only once the loading screen reports that it is showing.
        // OnStartLvlLoadingShowed is the handler for that.
        HF_LoadingScreen.Instance.OnLoadingShowed += OnStartLvlLoadingShowed;
        HF_LoadingScreen.Instance.Show();
    }

    IEnumerator LoadLevel(string location, string level)
    {
        CurrentLevelLocation = location;
        CurrentLevelName = level;

        yield return new WaitForSeconds(HF_Constants.LoadingAnimationDuration);


        if (Application.CanStreamedLevelBeLoaded(CurrentLevelLocation))
        {
            AsyncOperation async = Application.LoadLevelAdditiveAsync(CurrentLevelLocation);
            yield return async;
            // In the streamed case, waits an extra half second after the additive load before
            // looking for the "Respawn" root.
            yield return new WaitForSeconds(0.5f);

            GameObject res = GameObject.FindGameObjectWithTag("Respawn");
            Transform loc = res.transform.GetChild(0);
            loc.parent = _game.transform;
            DestroyImmediate(res);
            res = null;

            // Unlike LoadUpgrades, this activates the location, because this copy is the playable
            // one.
            loc.gameObject.SetActive(true);

        }
        else
        {
            yield return StartCoroutine(loadBundle());

            AssetBundleRequest async = null;
            async = tk2dSystem.currentAssetBundle.LoadAsync(CurrentLevelLocation, typeof(GameObject));
            yield return async;


            Transform loc = ((GameObject)Instantiate(async.asset)).transform;
            loc.parent = _game.transform;
            loc.gameObject.SetActive(true);
            tk2dSystem.currentAssetBundle.Unload(false);
        }

        // The tutorial is chosen from the map controller's pack, location and level indices, plus
        // the location name.
        HF_Tutorial.TryLoadTutorial(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, HF_UIMapController.Instance.CurrentLevel, CurrentLevelLocation);
        _game.SetActive(true);
        // Needs a child named "InGame" on this object. FindChild returns null without it, and the
        // access then throws.
        transform.FindChild("InGame").gameObject.SetActive(true);



        // These resets run after the location is active, so the waypoints, chairs, orders and
        // sounds act on the new location.
        HF_WaypointsController.Instance.SetDefaultPosition();
        HF_HUDMapController.Instance.OnRestart();
        HF_OrdersController.Instance.OnReset();
        HF_ChairsManager.Instance.BanEmptyChairs();
        HF_LocationSounds.Instance.OnPlay(true);

        HF_UILevelTimer.Instance.Reset();
        // The start sound is played only when the sound volume is above zero.
        if (HF_AudioController.Instance.SoundsVolume > 0)
            HF_AudioController.Play("level_start", false);

        HF_OrdersController.Instance.ResetOrders();
        HF_UIController.Instance.UpdateArrows();

        HF_LoadingScreen.Instance.LoadingDone();

        // The start popup gets the one-based level number and both targets.
        // OnAfterStartPopUpShowed then starts the orders and the timer.
        HF_UILevelStartPopUp.Instance.Show(HF_UILevel.SelectedLevelNumber + 1, HF_LevelController.Instance.Level.Target, HF_LevelController.Instance.Level.StarTarget);
        HF_UIController.Instance.AllowKeyUsing = true;

        if (OnLoadLevel != null)
            OnLoadLevel();
    }

    public void OnAfterStartPopUpShowed()
    {
        // Play begins only here: orders start, premium items start if that component exists, and
        // the timer runs for the level time.
        HF_OrdersController.Instance.StartGame();
        if (HF_PremiumItems.Instance)
            HF_PremiumItems.Instance.StartGeneration();

        HF_UILevelTimer.Instance.StartTimer(HF_LevelController.Instance.LevelTime);
    }

    public bool IsLevelWithNoUpgrades()
    {
        // Example: a ThousandScore progress of 40 returns true, which hides the upgrades screen
        // and makes RestartLevel go straight back to StartLevel.
        return HF_ProfileController.Instance.CurrentProfile.GetAchievementProgress(HF_AchievementsController.AchievementIDs.ThousandScore) < 100;
    }

    void OnTimerEnd()
    {
        // Raised through LevelController.OnLevelEnded. The end popup then leads to
        // OnAfterEndPopUpShowed, which ends the level without force.
        HF_UILevelEndPopUp.Instance.Show();
    }

    public void OnAfterEndPopUpShowed()
    {
        EndLevel(false, false);
    }

    public void OnContinue()
    {
        // Blocks input for 0.2 seconds against repeated presses.
        HF_BlockAll.Instance.Activate(0.2f);

        if(CheckSocialOffers())
        {
            // && binds tighter than ||. The next level starts when no relax tutorial is pending,
            // or when this is level index 14 of the pack's last location. Otherwise the level ends
            // forced and keeps the upgrades screen.
            if (!HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial || HF_UIMapController.Instance && HF_UIMapController.Instance.CurrentLevel == 14 && HF_UIMapController.Instance.CurrentLocation + 1 == HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].locations.Length)
                HF_UIMapController.Instance.StartNextLevel();
            else
                EndLevel(true, true);
        }
    }

    public bool CheckSocialOffers()
    {
        // Offers are checked only in the free version while pack 1 is not bought. In every other
        // case this returns true and play goes on.
        if (HF_Constants.FreeVersion && HF_UIMapController.Instance.packs[1].isBought == false)
        {
            int freeLevelIsInstalled = PlayerPrefs.GetInt("freeLevelIsInstalled", 0);
            int freeLevelIsSubscribed = PlayerPrefs.GetInt("freeLevelIsSubscribed", 0);

            // At level index 13 the offer is shown only if neither PlayerPrefs flag is set. For
            // example, installed 1 and subscribed 0 lets play continue.
            if (HF_UIMapController.Instance.CurrentLevel == 13)
            {
                if (freeLevelIsInstalled == 0 && freeLevelIsSubscribed == 0)
                {
                    HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AMERICA_6_ENDDEMO";
                    HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AMERICA_6_ENDDEMO";
                    HF_UIBuyManager.Instance.ShowOfferWithFreeLevel();

                    return false;

                }

            }
            else if (HF_UIMapController.Instance.CurrentLevel == 14)
            {

                // At level index 14 the offer is shown unless both flags are 1, so installed 1 and
                // subscribed 0 still shows it and returns false.
                if (!(freeLevelIsInstalled == 1 && freeLevelIsSubscribed == 1))
                {
                    HF_UIBuyManager.Instance.buyFlurryKey = "BUY_AMERICA_7_ENDDEMO";
                    HF_UIBuyManager.Instance.noThanksFlurryKey = "NOTHANKS_AMERICA_7_ENDDEMO";
                    HF_UIBuyManager.Instance.ShowOfferWithFreeLevel();
                    return false;
                }
            
            }
        }
        return true;
    }

    public void OnSubscribe()
    {
        HF_ProfileController.Instance.CurrentProfile.Hawaii14Unlocked = true;
    }

    public void OnInstall()
    {
        HF_ProfileController.Instance.CurrentProfile.Hawaii15Unlocked = true;
    }

    public void OnMenuButton()
    {
        // Needs a location under _game, because GetChild(0) throws when there is none.
        HF_SpriteCollectionUnloader.UnloadUpgradeCollections(_game.transform.GetChild(0).gameObject);

        HF_BlockAll.Activated = true;
        // Invoke calls the method by its string name, so renaming DelayedOpen breaks this call
        // silently. The input block covers the 0.2 second delay.
        Invoke("DelayedOpen", 0.2f);
    }

    private void DelayedOpen()
    {
        HF_BlockAll.Activated = false;
        // A forced end with destroyExclusion false also destroys the upgrades screen.
        EndLevel(true, false);
    }

    void OnApplicationFocus(bool isFocus)
    {
        // Focus changes are passed to the location sounds only while that component exists.
        if (HF_LocationSounds.Instance)
            HF_LocationSounds.Instance.OnApplicationFocus(isFocus);
    }

    private void LateUpdate()
    {
        if (CheckSound != null)
        {
            CheckSound();
        }
    }

    public void RestartLevel()
    {
        restartingLevel = true;

        if (HF_LevelController.Instance.StarTargetParticle != null)
        {
            Destroy(HF_LevelController.Instance.StarTargetParticle);
        }

        HF_LevelController.Instance.Points = 0;
        // Setting Menu stops sounds and particles. It also lets StartLevel below get past its Game
        // check.
        State = GameState.Menu;
        // Hides the game view before OnLevelRestart subscribers run, so they see the level as
        // stopped.
        transform.FindChild("InGame").gameObject.SetActive(false);
        _game.SetActive(false);
        HF_UIController.Instance.AllowBackKeys = true;

        if (OnLevelRestart != null)
            OnLevelRestart();
        if (!IsLevelWithNoUpgrades())
        {
            // When upgrades exist, the animating window list is cleared and the UI is set to
            // WorldMapPopUp and then to UpgradesPopUp.
            HF_UIAnimatingWindow.windows.Clear();
            HF_UIController.Instance.CurrentState = HF_UIScreenState.WorldMapPopUp;
            HF_UIController.Instance.CurrentState = HF_UIScreenState.UpgradesPopUp;
        }
        else
        {
            // Without upgrades, the same location and level start again at once. The old location
            // is destroyed by the loading coroutine.
            StartLevel(CurrentLevelLocation, CurrentLevelName);
        }
        restartingLevel = false;
    }

    public void IfRelaxTutorNeeded()
    {
        // Records where the relax tutorial should appear, but only in relax mode and only while
        // the profile has not marked it as shown.
        if (IsRelaxMode && !HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed)
        {
            HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial = true;
            HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLevel = HF_UIMapController.Instance.CurrentLevel;
            HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLocation = HF_UIMapController.Instance.CurrentLocation;
            HF_ProfileController.Instance.CurrentProfile.RelaxTutorialPack = HF_UIMapController.Instance.CurrentPack;
        }
    }

    public void EndLevel(bool force = false, bool destroyExclusion = false, bool gotoworldmap = true)
    {
        // Non-forced ends record the relax tutorial before the Menu check below, so this runs even
        // when that check returns early.
        if(!force)
            IfRelaxTutorNeeded();

        if (HF_LevelController.Instance.StarTargetParticle != null)
        {
            Destroy(HF_LevelController.Instance.StarTargetParticle);
        }

        // A second non-forced call, once the state is already Menu, returns here and skips the
        // save. This stops points from being credited twice.
        if (!force && State == GameState.Menu)
            return;

        // Menu is set before the level-end sounds play, because entering Menu stops all sounds.
        State = GameState.Menu;

        HF_UILevelTimer.Instance.Reset();
        HF_UILevelStartPopUp.Instance.Reset();
        HF_OrdersController.Instance.OnReset();
        HF_OrdersController.Instance.LevelFinished();

        // A forced end tears the level down: the safe is hidden, interactables are cleared, the
        // game view is turned off and the location is destroyed. It does not credit results.
        if (force)
        {
			if (HF_Safe.Instance)
			{
                HF_Safe.Instance.Hide();
            }
            
            HF_Interactable.ClearAll();
            transform.FindChild("InGame").gameObject.SetActive(false);
            _game.SetActive(false);

            // destroyExclusion keeps the upgrades screen. OnContinue passes true, so the screen
            // survives the teardown.
            if (!destroyExclusion && HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()))
                Destroy(HF_UIController.Instance.transform.FindChild(HF_UIScreenState.UpgradesPopUp.ToString()).gameObject);

            OnDestroyLocation();

            // lastLevelGood holds the outcome of the last non-forced end, because forced ends
            // never change it.
            if (gotoworldmap)
                HF_UIController.Instance.LevelEnded(lastLevelGood);
        }
        else
        {
            HF_LevelController levelController = HF_LevelController.Instance;

            // Example: 850 points and 120 gratuity add 850 to the balance, 850 to each score
            // achievement and 120 to each tip achievement.
            HF_ProfileController.Instance.CurrentProfile.Balance += levelController.Points;

            foreach (HF_Achievement item in HF_AchievementsController.Instance.achievements)
            {
                if (item.ID == HF_AchievementsController.AchievementIDs.XScore ||
                    item.ID == HF_AchievementsController.AchievementIDs.ThousandScore ||
                    item.ID == HF_AchievementsController.AchievementIDs.TenThousandScore ||
                    item.ID == HF_AchievementsController.AchievementIDs.FiftyThousandScore)
                {
                    item.Progress += HF_LevelController.Instance.Points;
                } else if (item.ID == HF_AchievementsController.AchievementIDs.HundredTipScore ||
                item.ID == HF_AchievementsController.AchievementIDs.ThousandTipScore)
                {
                    item.Progress += HF_LevelController.Instance.Gratuity;
                }
            }

            // Reads the level controller's counters before levelController.Reset below clears
            // them.
            HF_UIController.Instance.ShowResultsScreen(
                HF_UILevel.SelectedLevelNumber + 1,
                levelController.ServCustomers,
                levelController.LostCustomers,
                levelController.Proceeds,
                levelController.Gratuity,
                levelController.Points);


            // The first-launch flag is cleared only when the target was reached, so a failed first
            // attempt still counts as the first launch.
            if (Instance.IsFirstLaunchOfFirstLevel && HF_LevelController.Instance.IsTargetReached())
            {
                HF_ProfileController.Instance.CurrentProfile.IsFirstLaunchOfFirstLevel = false;
            }

            // Only failures outside relax mode count toward LosingInRow. In relax mode every end
            // is treated as a success.
            if (!HF_LevelController.Instance.IsTargetReached() && !IsRelaxMode)
            {
                LosingInRow++;
                lastLevelGood = false;
            }

            if (HF_LevelController.Instance.IsTargetReached() || IsRelaxMode)
            {
                HF_AudioController.Play("level_end_good", false);
                lastLevelGood = true;
                if (HF_UIRateMePopUp.Instance)
                    HF_UIRateMePopUp.Instance.IncLevelCompleted();

                HF_UIMapController map = HF_UIMapController.Instance;
                HF_ProfileController.Instance.CurrentProfile.SetScore(
                    map.CurrentPack, 
                    map.CurrentLocation, 
                    HF_UILevel.SelectedLevelNumber, 
                    levelController.Points);
                


                // Reads the stored target flags before SetTarget and SetStarTarget below update
                // them, so this order matters. Example: the first clear in relax mode stores
                // relaxed as true, and a later normal star clear stores false.
                if ((levelController.IsStarTargetReached()
                        && !(HF_ProfileController.Instance.CurrentProfile.GetStarTarget(map.CurrentPack,
                            map.CurrentLocation, HF_UILevel.SelectedLevelNumber)))
                    || !HF_ProfileController.Instance.CurrentProfile.GetTarget(map.CurrentPack, map.CurrentLocation,
                        HF_UILevel.SelectedLevelNumber))
                {                    
                    HF_ProfileController.Instance.CurrentProfile.SetRelaxed(
                        map.CurrentPack,
                        map.CurrentLocation,
                        HF_UILevel.SelectedLevelNumber, IsRelaxMode);
                }

                // A star reached outside relax mode always writes relaxed as false, even when the
                // condition above already ran.
                if (levelController.IsStarTargetReached() && !IsRelaxMode)
                {
                    HF_ProfileController.Instance.CurrentProfile.SetRelaxed(
                        map.CurrentPack,
                        map.CurrentLocation,
                        HF_UILevel.SelectedLevelNumber, IsRelaxMode);

                }

                if (levelController.IsTargetReached())
                {
                    HF_ProfileController.Instance.CurrentProfile.SetTarget(map.CurrentPack,
                    map.CurrentLocation, HF_UILevel.SelectedLevelNumber, true);
                }
                
                if (levelController.IsStarTargetReached())
                {
                    HF_ProfileController.Instance.CurrentProfile.SetStarTarget(
                    map.CurrentPack,
                    map.CurrentLocation,
                    HF_UILevel.SelectedLevelNumber, true);
                }

                // Unlocking runs as a coroutine because it may wait for a cutscene to end.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(TryUnlockNext());
            }
            else
                HF_AudioController.Play("level_end_bad", false);


            // Clears the level counters after every read above is done.
            levelController.Reset();
        }

        // Reached by both branches, but the early return above skips it.
        HF_ProfileController.Instance.Save();
    }

    public void StartTryUnlockNext()
    {
        // Level index 14 never unlocks a next level. For example, index 13 unlocks 14.
        if (!isTryUnlockNextRunning && HF_UILevel.SelectedLevelNumber < 14)
        {

            HF_ProfileController.Instance.CurrentProfile.UnlockLevel(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, HF_UILevel.SelectedLevelNumber+1);
            HF_UILocation.Instance.Activate();
        }
    }

    IEnumerator TryUnlockNext()
    {
        isTryUnlockNextRunning = true;
        HF_Profile curProfile = HF_ProfileController.Instance.CurrentProfile;

        // On level index 14 of the pack's last location, the result buttons are replaced by a
        // single continue button and back keys are turned off.
        if (HF_UIMapController.Instance && HF_UIMapController.Instance.CurrentLevel == 14 && HF_UIMapController.Instance.CurrentLocation + 1 == HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].locations.Length)
        {
            HF_UILevelEnd.Instance.HideButtons();
            HF_UIController.Instance.ShowBtnContinue();
            HF_UIController.Instance.AllowBackKeys = false;
        }

        // While the relax tutorial is pending this stops; StartTryUnlockNext unlocks the next
        // level once the tutorial exits.
        if (HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial == true)
        {
            isTryUnlockNextRunning = false;
            yield break;
        }

        if (curProfile != HF_ProfileController.Instance.CurrentProfile)
        {
            isTryUnlockNextRunning = false;
            yield break;
        }

        // Waits for any cutscene to end, so map changes happen after it.
        while (isCutscenePlaying)
            yield return null;

        HF_UIMapController mapController = HF_UIMapController.Instance;

        // When UnlockNextLevel(true) returns false, the location flag on the map is only redrawn.
        if (mapController && !mapController.UnlockNextLevel(true))
            mapController.RedrawLocationFlag();

        isTryUnlockNextRunning = false;
    }

    public void LoadCutscene(string name, int pack, int location, Action onEndMethod = null)
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(loadCutscene(name, pack, location, onEndMethod));
    }

    IEnumerator loadCutscene(string name, int pack, int location, Action onEndMethod = null)
    {
        isCutscenePlaying = true;
        // These two final cutscene names never load anything, and neither do names ending in
        // "inal" in pack 0. In both cases an object tagged "Cutscene" that is already in the scene
        // is used.
        if (name != "AustraliaCutsceneFinal" && name != "AfricaCutsceneFinal")
        {

            if (HF_UIMapController.Instance.CurrentPack > 0 || !name.EndsWith("inal"))
            {
                if (Application.CanStreamedLevelBeLoaded(name))
                {
                    AsyncOperation async = Application.LoadLevelAdditiveAsync(name);
                    yield return async;
                }
                else
                {
                    yield return StartCoroutine(loadBundle());

                    AssetBundleRequest async = null;
                    async = tk2dSystem.currentAssetBundle.LoadAsync(name, typeof(GameObject));
                    yield return async;
                    Instantiate(async.asset);
                    tk2dSystem.currentAssetBundle.Unload(false);
                }
            }
        }

        // When no object tagged "Cutscene" is found, the flag is cleared and onEndMethod runs at
        // once, so callers go on without a cutscene.
        GameObject csGO = GameObject.FindGameObjectWithTag("Cutscene");   
        if (csGO == null)
        {
            isCutscenePlaying = false;
            if (onEndMethod != null)
                onEndMethod();
        }
        else
        {
            HF_UICutScene cutscene = csGO.GetComponent<HF_UICutScene>();

            if (onEndMethod != null)
            {
                // onEndMethod is attached before CutSceneFinished, so it runs first when the
                // cutscene ends.
                cutscene.OnEnd += onEndMethod;
            }

            cutscene.OnEnd += CutSceneFinished;

            // The profile marks the cutscene as played and saves when the cutscene is found, not
            // when it ends.
            HF_ProfileController.Instance.CurrentProfile.CutscenePlayed(pack, location, true);
            HF_ProfileController.Instance.Save();
        }
    }

    void CutSceneFinished()
    {
        isCutscenePlaying = false;
    }


    IEnumerator loadBundle()
    {
        useManualDLC = false;
        if (!useManualDLC)
        {
            // Unload(true) also destroys the objects that were loaded from the previous bundle.
            if (tk2dSystem.currentAssetBundle)
                tk2dSystem.currentAssetBundle.Unload(true);

            DlcStateContainer packStateContainer = AdSystemBridge.instance.GetDlc(HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].dlcPackCode.ToString(), true);
            // A pack that is not reported as Ready is asked to update first.
            if (packStateContainer.state != DlcState.Ready)
            {
                packStateContainer = AdSystemBridge.instance.UpdateDlc(HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].dlcPackCode.ToString());
                
                // UpdateDlc returns a container whose state changes over time; this waits only
                // while it reports Loading and continues on any other state, so the file opened
                // below may not exist when the update fails.
                while (packStateContainer.state == DlcState.Loading)
                {
                    yield return null;
                }
            }
			// Waits one more frame before opening the file.
			yield return null;

            // Example: a pack code of Pack2 opens "Pack2.unity3d" inside AdSystemBridge.DlcPath.
            // Callers read from tk2dSystem.currentAssetBundle and then unload it with false.
            AssetBundle bundle = AssetBundle.CreateFromFile(string.Format("{0}/{1}.unity3d", AdSystemBridge.DlcPath, HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].dlcPackCode.ToString()));
            tk2dSystem.currentAssetBundle = bundle;
        }
        else
        {
            if (tk2dSystem.currentAssetBundle)
                tk2dSystem.currentAssetBundle.Unload(true);
            AssetBundle bundle = AssetBundle.CreateFromFile(string.Format("{0}/{1}_m.unity3d", AdSystemBridge.DlcPath, HF_UIMapController.Instance.packs[HF_UIMapController.Instance.CurrentPack].dlcPackCode.ToString()));
            tk2dSystem.currentAssetBundle = bundle;
        }
    }

    void SetupDlcs()
    {
        if (AdSystemBridge.instance)
        {
            // Every pack code except Main is registered with the ad system bridge, in the order
            // Enum.GetValues returns them. Nothing is registered if the bridge instance is
            // missing.
            HF_DLCPackCode[] enumValues = Enum.GetValues(typeof(HF_DLCPackCode)) as HF_DLCPackCode[];
            List<string> packNames = new List<string>();
            for (int i = 0; i < enumValues.Length; i++)
            {
                if (enumValues[i] == HF_DLCPackCode.Main)
                    continue;
                packNames.Add(enumValues[i].ToString());
            }
            AdSystemBridge.instance.SetupDlc(packNames.ToArray());
        }
    }
}
