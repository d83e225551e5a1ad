/*
 * Drives one level button on the location map. Each button finds its child icons and labels once,
 * and shows a locked, open or passed state with relaxed and star marks read from the current
 * profile. All buttons share one selection board, which moves under the chosen button. A click
 * goes through OnClick, which uses the static canusebutton gate and a short global block against
 * repeated taps. Activate then records the selected level and location, and either the location's
 * cutscene or a 0.05 s delay leads to OnLoadLevel. HF_UILocation.Activate assigns number and
 * location before it calls Enable or Disable on each button.
 */
using UnityEngine;
using System.Collections;

public class HF_UILevel : MapElement {
    /// <summary>
    /// Index of the level picked on the map, shared by all buttons; Activate and
    /// SetSelectBoardToLast set it, and Activate copies it into HF_UIMapController.CurrentLevel.
    /// </summary>
    public static int SelectedLevelNumber;
    public static bool ShowRelaxTutorial;

    // location and number defined in scene
    public string location;

    [SerializeField]
    private GameObject enabledLabel;
    [SerializeField]
    private GameObject passedLabel;
 
    /// <summary>
    /// Child objects found by name in Initialize; Enable shows the noob pair for a level played
    /// relaxed and the normal pair otherwise, with the star only when the star target was met.
    /// </summary>
    private GameObject noobIcon;
    private GameObject noobStar;
    private GameObject normalIcon;
    private GameObject normalStar;

    /// <summary>
    /// One board for all buttons: the first numbered button initialized with a LevelSelectBoard
    /// child supplies it, and SetSelectBoard reparents it.
    /// </summary>
    private static Transform levelselectedboard;
    private static HF_UILevel firstlevel;

    /// <summary>
    /// Raised with a null source on each click that passes the gate, before the level is activated;
    /// HF_UILocation hooks its tutorial close handler here.
    /// </summary>
    public delegate void CloseTutorialDelegate(tk2dButton source);
    public static event CloseTutorialDelegate CloseTutorial;

    private tk2dSprite sprite;

    private tk2dSprite BackLvlButton;

    /// <summary>
    /// Sprite names put on BackLvlButton by Enable and Disable respectively.
    /// </summary>
    [SerializeField]
    private string _enabled = "1-03";
    [SerializeField]
    private string _disabled = "1-04";

    /// <summary>
    /// Guards Initialize so the child lookups run once; Enable and Disable call Initialize too,
    /// because HF_UILocation.Activate can call them right after activating the object, before Start
    /// has run.
    /// </summary>
    private bool initialized;

    public static string SelectedLocation = "Hawaii";
    /// <summary>
    /// Static click gate for every level button: OnClick closes it, and OnDisable reopens it, as
    /// does OnLoadLevel when the social-offer check fails.
    /// </summary>
    private static bool canusebutton = true;

    private tk2dUIItem uiItem;

    void Start() {
        Initialize();

        // OnDown runs on press, before the click, so a locked button can cancel its tk2dButton in
        // time.
        uiItem = GetComponent<tk2dUIItem>();
        if (uiItem) uiItem.OnDown += OnItemDown;
    }

    protected void OnDestroy() {
        if (uiItem) {
            uiItem.OnDown -= OnItemDown;
        }
        // Stops any pending Invoke calls on this component before the object is torn down.
        CancelInvoke();
        base.OnDestroy();
    }

    /// <summary>
    /// Each named child must exist under a numbered button, because .gameObject is taken straight
    /// from the Find result. Buttons with number -1 skip every lookup but are still marked
    /// initialized.
    /// </summary>
    private void Initialize() {
        if(initialized) return;
        if(number != -1) {
            if((firstlevel == null) && (number == 0)) firstlevel = this;

            // Later buttons keep the first board found, even if they have their own
            // LevelSelectBoard child.
            if(levelselectedboard == null) {
                var tmp = transform.Find("LevelSelectBoard");
                if(tmp) levelselectedboard = tmp;
            }

            if(noobIcon == null) noobIcon = transform.Find("NoobIcon").gameObject;
            if(noobStar == null) noobStar = transform.Find("NoobStar").gameObject;
            if(normalStar == null) normalStar = transform.Find("NormalStar").gameObject;
            if(normalIcon == null) normalIcon = transform.Find("NormalIcon").gameObject;

            if(sprite == null) sprite = GetComponent<tk2dSprite>();
            if (enabledLabel == null) enabledLabel = transform.Find("EnabledLabel").gameObject;
            if (passedLabel == null) passedLabel = transform.Find("PassedLabel").gameObject;

            BackLvlButton = transform.Find("BackLvlButton").GetComponent<tk2dSprite>();
        }
        initialized = true;
    }

    /// <summary>
    /// selectedLevelWasClicked is captured before SelectedLevelNumber changes, so it tells whether
    /// this button was already selected. Button -1 takes its location name from the active
    /// HF_UILocation. Numbered buttons use their own location and select themselves.
    /// </summary>
    public override void Activate() {
        int newIndex = number;

        var selectedLevelWasClicked = SelectedLevelNumber == number;
        if(number == -1) { // select last unlocked level button
            for (int i = 0; i < HF_UILocation.Instance.levels.Length; i++)
                if (i < HF_UILocation.Instance.levelsNumber) {
                    if (!HF_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(HF_UIMapController.Instance.CurrentPack, HF_UILocation.Instance.number, i)) {
                        newIndex = i - 1;
                        break;
                    }
                }
            SelectedLocation = HF_UILocation.Instance.locationName;
        }
        else {
            // The location name here is the one HF_UILocation.Activate wrote into this button.
            SelectedLocation = location; // VERY IMPORTANT CODELINE
            // If no board was ever found, a numbered click leaves SelectedLevelNumber unchanged.
            if(levelselectedboard) { // button of level
                SetSelectBoard();
                SelectedLevelNumber = number;
            }
        }

        HF_UIMapController.Instance.CurrentLevel = SelectedLevelNumber;

        if((number == -1) || (selectedLevelWasClicked)) {
            if(canusebutton) {
                canusebutton = false;
            }
        }
    }

    // can't load level if button was locked
    private void ResetUsingButton() {
       HF_UILevel.canusebutton = true;
    }    

    /// <summary>
    /// Selects the highest unlocked level of the active location and moves the board under it. If
    /// the last level is unlocked, the search starts there. The scan then stops at the first locked
    /// index i and takes i - 1, and that result wins. For example, levels 0-6 unlocked and 7 locked
    /// gives 6. Needs levels already filled by HF_UILocation.Activate.
    /// </summary>
    public static void SetSelectBoardToLast() {
        int lastUnlockedLevel = 0;

        if (HF_UILocation.Instance == null) return;

        if (HF_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(HF_UIMapController.Instance.CurrentPack, HF_UILocation.Instance.number, HF_UILocation.Instance.levelsNumber - 1)) {
            lastUnlockedLevel = HF_UILocation.Instance.levelsNumber - 1;
        }

        for (int i = 0; i < HF_UILocation.Instance.levels.Length; i++)
            if (i < HF_UILocation.Instance.levelsNumber) {
                if (!HF_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(HF_UIMapController.Instance.CurrentPack, HF_UILocation.Instance.number, i)) {
                    lastUnlockedLevel = i - 1;
                    break;
                }
            }

        // A locked level 0 makes the scan return -1; raising it to 0 keeps levels[-1] from being
        // indexed.
        if(lastUnlockedLevel == -1) lastUnlockedLevel++;


        SelectedLevelNumber = lastUnlockedLevel;
        HF_UILocation.Instance.levels[lastUnlockedLevel].SetSelectBoard();
    }
    
    /// <summary>
    /// Setting parent keeps the world position, so the old localPosition is restored afterwards.
    /// The board then sits at the same offset from whichever button is selected.
    /// </summary>
    public void SetSelectBoard() {
        Vector3 offsetForParenting = levelselectedboard.transform.localPosition;
        levelselectedboard.transform.parent = transform;
        levelselectedboard.transform.localPosition = offsetForParenting;
    }

    /// <summary>
    /// When the social-offer check passes, a level that allows upgrades opens the upgrades pop-up.
    /// Any other level starts at once by simulating the start-level press on this object, with
    /// allowButtonClick off. When the check fails, only the click gate is reopened so the player
    /// can tap again.
    /// </summary>
    private void OnLoadLevel() {
        if(HF_GameController.Instance.CheckSocialOffers()) {
            if(!HF_GameController.Instance.IsLevelWithNoUpgrades()) {
                HF_UIController.Instance.CurrentState = HF_UIScreenState.UpgradesPopUp;
            } else {
                HF_StartLevelOnClick comp = HF_Utils.GetOrAddComponent<HF_StartLevelOnClick>(gameObject);
                comp.allowButtonClick = false;
                comp.SimulatePressFromLevels();
            }
        } else {
            HF_UILevel.canusebutton = true;
        }
    }

    /// <summary>
    /// Everything is switched off first so marks from an earlier Enable or Disable do not linger. A
    /// score of -1 means not yet passed and shows only the enabled label. Any other score shows the
    /// passed label plus the relaxed or normal icon, each with its star when the star target was
    /// met.
    /// </summary>
    public override void Enable() {
        if(number == -1) return;

        base.Enable();
        Initialize();

        if (sprite != null){
			sprite.color = new Color (1, 1, 1);
		}

        var HF_UIMapControllerInst = HF_UIMapController.Instance;

        noobIcon.SetActive(false);
        noobStar.SetActive(false);
        normalIcon.SetActive(false);
        normalStar.SetActive(false);        
        passedLabel.SetActive(false);
        enabledLabel.SetActive(false);

        BackLvlButton.SetSprite(_enabled);

        int score = HF_ProfileController.Instance.CurrentProfile.GetScore(HF_UIMapControllerInst.CurrentPack, HF_UIMapControllerInst.CurrentLocation, number);
        if(score != -1) {
            var isStarTargetAchieved = HF_ProfileController.Instance.CurrentProfile.GetStarTarget(HF_UIMapControllerInst.CurrentPack, HF_UIMapControllerInst.CurrentLocation, number);

            var relaxed = HF_ProfileController.Instance.CurrentProfile.GetRelaxed(HF_UIMapControllerInst.CurrentPack, HF_UIMapControllerInst.CurrentLocation, number);

            noobIcon.SetActive(relaxed);
            noobStar.SetActive(relaxed && isStarTargetAchieved);

            normalIcon.SetActive(!relaxed);
            normalStar.SetActive(score != -1 && isStarTargetAchieved && !relaxed);

            passedLabel.SetActive(true);
        }
        else {
            enabledLabel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every mark and label, swaps in the disabled background and greys the button sprite and
    /// its TextMesh child, if there is one.
    /// </summary>
    public override void Disable() {
        if(number == -1) return;

        base.Disable();
        Initialize();

        noobIcon.SetActive(false);
        noobStar.SetActive(false);
        normalStar.SetActive(false);
        normalIcon.SetActive(false); 
        enabledLabel.SetActive(false);
        passedLabel.SetActive(false);

        BackLvlButton.SetSprite(_disabled);

        if (sprite != null){
			sprite.color = new Color (0.5f, 0.5f, 0.5f);
		}

        Transform textMesh = null;
        textMesh = transform.Find("TextMesh");
        if(textMesh) {
            textMesh.GetComponent<tk2dTextMesh>().color = new Color(0.8f, 0.8f, 0.8f, 1);
        }
    }

    /// <summary>
    /// A null source gets past the HF_BlockAll check in OnClick, so this works even while input is
    /// blocked.
    /// </summary>
    public void SimulateClick() {
        OnClick(null);
    }


	/// <summary>
	/// Button -1 forces itself enabled. Unless DontBanOpeningPossibility is set, a disabled button
	/// cancels its current press, and the tk2dButton's enabled flag follows this component's. Only
	/// then does the sound play; with the flag set, none plays.
	/// </summary>
	private void OnItemDown() {
        if(number == -1) // last unlocked level button
            enabled = true;
        if(HF_Constants.DontBanOpeningPossibility) return;
        if (!enabled) {
            var button = GetComponent<tk2dButton>();
            button.Cancel();
        }
        var button1 = GetComponent<tk2dButton>();
        button1.enabled = enabled;
		HF_AudioController.Play("unactive_button", false);
	}

    /// <summary>
    /// Any level button being disabled reopens the gate shared by all of them.
    /// </summary>
    void OnDisable() {
        ResetUsingButton();
    }
    /// <summary>
    /// The gate is closed and input blocked for 0.5 s before the tutorial is closed or anything
    /// loads, so a second tap cannot start another load. If the location's cutscene has not played
    /// and the location has a name, the cutscene loads with OnLoadLevel as its callback. Otherwise
    /// OnLoadLevel runs after 0.05 s.
    /// </summary>
    protected override void OnClick(tk2dButton source) {
        if(source != null && HF_BlockAll.Activated)
            return; //  no multiple clicks

        if(number == -1) // last unlocked level button
            enabled = true;

        if(HF_UILevel.canusebutton == false)
            return;

        HF_UILevel.canusebutton = false;

        HF_BlockAll.Instance.Activate(0.5f);

        if(CloseTutorial != null)
            CloseTutorial(null);

        if(enabled || HF_Constants.DontBanOpeningPossibility) {
            Activate();
            if(!HF_ProfileController.Instance.CurrentProfile.IsCutscenePlayed(HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation) 
                && !string.IsNullOrEmpty(HF_UILocation.Instance.locationName)) {
                HF_GameController.Instance.LoadCutscene(HF_UILocation.Instance.locationName + "Cutscene", HF_UIMapController.Instance.CurrentPack, HF_UIMapController.Instance.CurrentLocation, OnLoadLevel);
            } else {
                StartCoroutine(OnLoadLevelDelay(0.05f));            
            }
        }
    }

    /// <summary>
    /// Yields one frame at a time until Time.time passes the start time plus delay, then loads.
    /// </summary>
    private IEnumerator OnLoadLevelDelay(float delay) {
        var timeToWait = Time.time + delay;
        while(timeToWait > Time.time) yield return null;
        OnLoadLevel();
    }

    /// <summary>
    /// Unsubscribes from the pop-up singleton first so later pop-ups do not call back into this
    /// button; on success the button is redrawn as unlocked.
    /// </summary>
    protected override void OnUnlockConfirm(bool success) {
        HF_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
        if(success) {
            Enable();
        }
    }

}
