/*
 * Represents one location flag on the map. When activated, it becomes the static Instance that
 * level buttons read. Activate frees the previous location's button, stores this location in the
 * map controller and parent pack, and numbers its HF_UILevel children, enabling or disabling each
 * from the profile. It may then place the relax-mode tutorial cloud, and it ends by moving the
 * selection board to the last unlocked level. SetFlagImage picks the locked, unlocked, completed
 * or star look from profile scores; it reruns when unlocked changes and when the object is
 * enabled.
 */
using UnityEngine;

public class HF_UILocation : MapElement {
    /// <summary>
    /// Number of child level buttons in use: Activate hides any beyond it, and the completion and
    /// star loops read this many levels.
    /// </summary>
    public int levelsNumber = 15;

    public HF_UILocationsPack parentPack;
    public int locationIndexInParentPack;

    /// <summary>
    /// Location activated most recently; HF_UILevel reads its levels, number, levelsNumber and
    /// locationName, and Activate refills levels.
    /// </summary>
    public static HF_UILocation Instance;

    // sprite is protected but it doesn't differ somehow
    [HideInInspector]
    public tk2dSprite sprite;

    public string locationName; // inidicates a scene of location

    [SerializeField]
    private GameObject levelsContainer;

    private bool _unlocked;
    
	private bool relaxtutorcreated;

    /// <summary>
    /// Overlays found by child name in Awake when not set in the scene. SetFlagImage shows at most
    /// one of active, active_completed, active_star and locked, plus line.
    /// </summary>
    public GameObject active;
    public GameObject active_completed;
    public GameObject active_star;
    public GameObject locked;
    public GameObject line;

    [SerializeField]
    private AudioClip lockedSound;
    [SerializeField]
    private AudioClip unlockedSound;

    /// <summary>
    /// The setter ignores an unchanged value, so the press sound and flag image update only on a
    /// real change.
    /// </summary>
    public bool unlocked {
        get { 
            return _unlocked;
        }
        set {
            if(_unlocked == value) return;
            _unlocked = value;

            if (button) {
                button.buttonPressedSound = value ? unlockedSound : lockedSound;
            }

            SetFlagImage(value);
        }
    }

    public HF_UILevel[] levels;

    private HF_TutorialCloud relaxTutorial;

    protected override void Awake() {
        base.Awake();
        sprite = GetComponent<tk2dSprite>();

        // Set directly here because the unlocked setter does nothing while the value stays the
        // same.
        button.buttonPressedSound = unlocked ? unlockedSound : lockedSound;

        if(!active && transform.Find("Active")) active = transform.Find("Active").gameObject;
        if(!active_completed && transform.Find("ActiveCompleted")) active_completed = transform.Find("ActiveCompleted").gameObject;
        if(!active_star && transform.Find("ActiveStar")) active_star = transform.Find("ActiveStar").gameObject;
        if(!locked && transform.Find("Locked")) locked = transform.Find("Locked").gameObject;
        if(!line && transform.Find("Line")) line = transform.Find("Line").gameObject;
        // Press scaling stays off until SetFlagImage sees the location unlocked.
        GetComponent<tk2dButton>().scaleOnButtonDown = false;
    }

    void Start() {
        SetFlagImage(unlocked);
    }

    /// <summary>
    /// Hides the line overlay; OnTutorialExit calls it on a location it has just unlocked.
    /// </summary>
    public void ButHideLineAnyway() {
        if(line != null) line.SetActive(false);	
    }

    public override void OnEnable() {
        base.OnEnable();
        SetFlagImage(unlocked);
    }

    /// <summary>
    /// Hides the line while disabled; SetFlagImage decides whether it returns on the next OnEnable.
    /// </summary>
    void OnDisable() {
        if(line != null) line.SetActive(false);        
    }
    
	private void OnItemDown() {
        if(HF_Constants.DontBanOpeningPossibility) return;
	}

    /// <summary>
    /// An enabled location activates at once. A disabled one opens the unlock pop-up only when
    /// DontBanOpeningPossibility is set, and then waits for OnUnlockConfirm.
    /// </summary>
    protected override void OnClick(tk2dButton source) {
        if(enabled) Activate();
        else if(HF_Constants.DontBanOpeningPossibility) {
            var popUp = HF_UIController.Instance.ShowPopUp(HF_UIScreenState.UnlockPopUp, false);
            popUp.SetParameters("Unlock this level?");
            popUp.OnFinish += OnUnlockConfirm;
        }
    }

    /// <summary>
    /// The order matters. Setting unlocked redraws the flag, and Enable plus Activate set Instance,
    /// CurrentLocation and levels. Only then can UnlockLevel(0) index levels and write to the right
    /// location. The location is recorded in the profile and saved last.
    /// </summary>
    protected override void OnUnlockConfirm(bool success) {
        HF_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
        if(success) {
            unlocked = true;
            Enable();
            Activate();            
            UnlockLevel(0);
            HF_ProfileController.Instance.CurrentProfile.UnlockLocation(HF_UIMapController.Instance.CurrentPack, locationIndexInParentPack);
            HF_ProfileController.Instance.Save();
        }
    }

    /// <summary>
    /// True only when each of the first levelsNumber levels has its star target and none was played
    /// relaxed. The loop stops at the first failure, and with levelsNumber 0 the result is true.
    /// </summary>
    public bool IsStarTargetReached() {
        bool reached = true;
        for (int i = 0; i < levelsNumber; i++) {
            var relaxed = HF_ProfileController.Instance.CurrentProfile.GetRelaxed(HF_UIMapController.Instance.CurrentPack, number, i);

            if (!HF_ProfileController.Instance.CurrentProfile.GetStarTarget(HF_UIMapController.Instance.CurrentPack, number, i) || relaxed) {
                reached = false;
                break;
            }
        }
        return reached;
    }


    /// <summary>
    /// Resets every overlay first. For an unlocked location, the first level with score -1 makes it
    /// neither completed nor starred. Otherwise a missing star or a relaxed level clears only the
    /// star state. Star outranks completed, which outranks plain unlocked, for both the flag sprite
    /// and the overlay. For example, 15 scored levels with level 3 relaxed give the completed look.
    /// </summary>
    public void SetFlagImage(bool Unlocked) {
        if(active_star != null) active_star.SetActive(false);
        if(active_completed != null) active_completed.SetActive(false);
        if(active != null) active.SetActive(false);
        if(locked != null) locked.SetActive(false);
        if(line != null) line.SetActive(false);

        if(Unlocked) {
            var completed = true;
            var isStarTargated = true;
            for (int i = 0; i < levelsNumber; i++)
            {
                if (HF_ProfileController.Instance.CurrentProfile.GetScore(HF_UIMapController.Instance.CurrentPack, number, i) == -1) { // not completed
                    completed = false;
                    isStarTargated = false;
                    break;
                }

                if(isStarTargated) {
                    var relaxed = HF_ProfileController.Instance.CurrentProfile.GetRelaxed(HF_UIMapController.Instance.CurrentPack, number, i);

                    if (!HF_ProfileController.Instance.CurrentProfile.GetStarTarget(HF_UIMapController.Instance.CurrentPack, number, i) || relaxed) { // star not achieved
                        isStarTargated = false;
                    }
                }
                // replace flag image for completed location flags
            }
            if (sprite)
            {
                if (isStarTargated)
                    sprite.SetSprite(HF_UIMapController.Instance.flagStarSprite);
                else if (completed)
                    sprite.SetSprite(HF_UIMapController.Instance.flagCompletedSprite);
                else sprite.SetSprite(HF_UIMapController.Instance.flagUnlockedSprite);
            }

            // The line stays hidden on the location whose number equals LocationWithAnimation.
            if(line != null && HF_UIMapController.Instance.LocationWithAnimation != number) line.SetActive(true);

            if (isStarTargated) {
                if(active_star != null) active_star.SetActive(true);
            } else if (completed) {
                if(active_completed != null) active_completed.SetActive(true);
            }
            else {
                if(active != null) active.SetActive(true);
            }
        } else {
            if (sprite)
                sprite.SetSprite(HF_UIMapController.Instance.flagLockedSprite);
            if(locked != null) locked.SetActive(true);
        }
        if(Unlocked) GetComponent<tk2dButton>().scaleOnButtonDown = true;
    }

    public override void Activate() {

        tk2dSpriteAnimator anim;

        // The previous Instance gets its button and hover back and its active animation stopped,
        // because activation turns these off on the location being activated.
        if(Instance){
            if(Instance.active) {    
                anim = Instance.active.GetComponent<tk2dSpriteAnimator>();
                if (anim != null) {
                    anim.Stop();
                }
                Instance.GetComponent<tk2dButton>().enabled = true;
                Instance.GetComponent<tk2dUIHoverItem>().enabled = true;
            }
        }
        Instance = this;

        // Inactive children are included because buttons past levelsNumber are hidden below and
        // must be found again on a later activation.
        levels = levelsContainer.GetComponentsInChildren<HF_UILevel>(true);


        // UnlockLevel and the tutorial handlers write to CurrentLocation, so it must match this
        // location.
        HF_UIMapController.Instance.CurrentLocation = number;
        parentPack.ActiveLocationIndex = locationIndexInParentPack;

        HF_UILocationMarksController.Instance.SetMark(transform, locationName);

        // The active location cannot be clicked again until another location takes over.
        GetComponent<tk2dButton>().enabled = false;
        GetComponent<tk2dUIHoverItem>().enabled = false;

        if(Instance){
            if(Instance.active) {    
                anim = Instance.active.GetComponent<tk2dSpriteAnimator>();
                if (anim != null) {
                    anim.Play();
                }
            }
        }

        // Number and location are written before Enable or Disable, since both return early while
        // number is -1; for example, the third button gets number 2.
        for(int i = 0; i < levels.Length; i++) {
            if(i < levelsNumber) {
                levels[i].gameObject.SetActive(true);
                levels[i].location = locationName;
                levels[i].number = i;
                if(HF_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(HF_UIMapController.Instance.CurrentPack, number, i)) {
                    levels[i].Enable();
                }
                else {
                    levels[i].Disable();
                }
            }
            else {
                levels[i].gameObject.SetActive(false);
            }
        }

		// The relax tutorial shows while the profile asks for it and has not shown it, and only
		// when the selected level is 14 or in 0-13. Both branches restart menu music if needed and
		// create the cloud once under the level at RelaxTutorialLevel. The profile is saved either
		// way.
		if (HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial && HF_UILevel.SelectedLevelNumber == 14 && ! HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed) {
            if (HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic)) {
                    HF_AudioController.Instance.StopMusic();
                    if (HF_UIController.Instance) HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true, 0);
            }
            if (relaxTutorial == null) {
					
					// Parenting comes first so the local position and scale set next are relative
					// to the level button.
					relaxTutorial = ((GameObject) Instantiate (Resources.Load ("Tutorial/TutorialHintCloudUI"))).GetComponent<HF_TutorialCloud>();
                relaxTutorial.transform.parent = levels[HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLevel].transform;
                relaxTutorial.transform.localPosition = new Vector3(-8, 11.3f, -500);
                relaxTutorial.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                relaxTutorial.SetText ("LEVEL_IN_RELAX_MODE_TUTORIAL");
                relaxTutorial.OnClick += OnTutorialClick;

                // Both a level click and the zoom-out button close the tutorial through
                // OnTutorialExit; both handlers remove these subscriptions.
                HF_UILevel.CloseTutorial += OnTutorialExit;
                HF_UIMapController.Instance.zoomOutButton.ButtonPressedEvent += OnTutorialExit;
            }
            HF_ProfileController.Instance.Save();
        } else if (HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial && HF_UILevel.SelectedLevelNumber >= 0 && HF_UILevel.SelectedLevelNumber < 14 && ! HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed) {
            if (HF_AudioController.Instance && !HF_AudioController.Instance.IsMusicPlaying(HF_UIController.Instance.MenuMusic)) {
                HF_AudioController.Instance.StopMusic();
                if (HF_UIController.Instance) HF_AudioController.PlayMusic(HF_UIController.Instance.MenuMusic, true, 0);
            }
            if (relaxTutorial == null) {

                relaxTutorial = ((GameObject)Instantiate(Resources.Load("Tutorial/TutorialHintCloudUI"))as GameObject).GetComponent<HF_TutorialCloud>();

                // This branch moves the board to the last unlocked level before placing the cloud.
                HF_UILevel.SetSelectBoardToLast();

                relaxTutorial.gameObject.transform.parent = levels[HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLevel].transform;
                relaxTutorial.gameObject.transform.localPosition = new Vector3(-8, 11.3f, -500);
                relaxTutorial.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                relaxTutorial.SetText("LEVEL_IN_RELAX_MODE_TUTORIAL");
                relaxTutorial.OnClick += OnTutorialClick;

                HF_UILevel.CloseTutorial += OnTutorialExit;
                HF_UIMapController.Instance.zoomOutButton.ButtonPressedEvent += OnTutorialExit;
            }
            HF_ProfileController.Instance.Save();
        }
        // Runs after the tutorial checks, so the board and SelectedLevelNumber always end on the
        // last unlocked level.
        HF_UILevel.SetSelectBoardToLast();
    }

    /// <summary>
    /// Closes the tutorial and unlocks whatever follows RelaxTutorialLevel. Subscriptions are
    /// removed and the profile flags saved before anything unlocks. When RelaxTutorialLevel is 14,
    /// i is 15 and the next location in the tutorial's pack is unlocked fully, or the pack
    /// completes if that fails. Otherwise level i unlocks here, the board moves, and the map
    /// controller tries the next unlock or redraws the flag.
    /// </summary>
    void OnTutorialExit(tk2dButton source) {
        int i = HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLevel + 1;

        HF_UIMapController.Instance.CurrentLevel = i - 1;

        var HF_UIMapControllerInst = HF_UIMapController.Instance;

        if(HF_UIMapController.Instance)
            HF_UIMapController.Instance.zoomOutButton.ButtonPressedEvent -= OnTutorialExit;

        HF_UILevel.CloseTutorial -= OnTutorialExit;
        // The cloud must exist here; clearing the reference lets Activate create a new one later.
        Destroy(relaxTutorial.gameObject);
        relaxTutorial = null;
        HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial = false;
		HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed = true;
        HF_ProfileController.Instance.Save();
        HF_GameController.Instance.StartTryUnlockNext();

        if (i > 14) {
            var pack = HF_UIMapControllerInst.packs[HF_ProfileController.Instance.CurrentProfile.RelaxTutorialPack];
            int locationNumber = HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLocation + 1;
            if (pack.UnlockLocation(locationNumber, fully: true)) {
                pack.locations[locationNumber].ButHideLineAnyway();
            }
            else {
                pack.CompletePack();
            }
        }
        else {
            HF_ProfileController.Instance.CurrentProfile.UnlockLevel(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, i);
            levels[i].Enable();

            HF_UILevel.SetSelectBoardToLast();

            if(HF_UIMapControllerInst && !HF_UIMapControllerInst.UnlockNextLevel(locationIfLastLevel: true))
                HF_UIMapControllerInst.RedrawLocationFlag();
        }

        HF_UIController.Instance.AllowBackKeys = true;
    }

    /// <summary>
    /// Works like OnTutorialExit, with two differences. Past the last level it only asks the map
    /// controller for the next unlock instead of unlocking a location in the tutorial's pack. It
    /// also skips StartTryUnlockNext.
    /// </summary>
    void OnTutorialClick(GameObject tutorialInstance) {
        int i = HF_ProfileController.Instance.CurrentProfile.RelaxTutorialLevel + 1;

        HF_UIMapController.Instance.CurrentLevel = i - 1;

        var HF_UIMapControllerInst = HF_UIMapController.Instance;

        HF_UIMapController.Instance.zoomOutButton.ButtonPressedEvent -= OnTutorialExit;
        HF_UILevel.CloseTutorial -= OnTutorialExit;
        Destroy(relaxTutorial.gameObject);
        relaxTutorial = null;
        HF_ProfileController.Instance.CurrentProfile.shouldShowRelaxTutorial = false;
		HF_ProfileController.Instance.CurrentProfile.isRelaxTutorialShowed = true;
        HF_ProfileController.Instance.Save();

        if (i > 14) {
            if(HF_UIMapControllerInst) {
                HF_UIMapController.Instance.CurrentLevel = i - 1;
                if(!HF_UIMapControllerInst.UnlockNextLevel(locationIfLastLevel: true))
                    HF_UIMapControllerInst.RedrawLocationFlag();
            }
        } else {
            HF_ProfileController.Instance.CurrentProfile.UnlockLevel(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, i);
            levels[i].Enable();
            HF_UILevel.SetSelectBoardToLast();

            if(HF_UIMapControllerInst && !HF_UIMapControllerInst.UnlockNextLevel(locationIfLastLevel: true))
                HF_UIMapControllerInst.RedrawLocationFlag();
        }

        HF_UIController.Instance.AllowBackKeys = true;
    }

    /// <summary>
    /// Turns the button, collider, renderer and object on together; DisableButton turns the same
    /// four off.
    /// </summary>
    public void EnableButton() {
        if(button) button.enabled = true;
        if(collider) collider.enabled = true;
        if(renderer) renderer.enabled = true;
        if(gameObject) gameObject.SetActive(true);
    }

    public void DisableButton() {
        if(button) button.enabled = false;
        if(collider) collider.enabled = false;
        if(renderer) renderer.enabled = false;
        if(gameObject) gameObject.SetActive(false);
    }

    /// <summary>
    /// An index at or past levelsNumber returns false and changes nothing. Otherwise the level
    /// unlocks in the profile under CurrentLocation, not this location's number, and its button is
    /// enabled. This needs levels filled by Activate.
    /// </summary>
    public bool UnlockLevel(int number) {
        if(number >= levelsNumber) return false;
        HF_ProfileController.Instance.CurrentProfile.UnlockLevel(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, number);
        levels[number].Enable();
        return true;
    }

}
