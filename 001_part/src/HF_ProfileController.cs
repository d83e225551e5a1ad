/*
 * Keeps the three save slots behind the profile screen. Awake loads each slot's flags and
 * serialized data, Start wires the slot and delete buttons, and button presses become UI state
 * changes that HF_ProfileCreateButton and HF_ProfileDeleteButton later complete. Each slot's flags
 * (exists, name, easy mode) are written as keyed values through HF_SaveWrapper. Each profile's
 * full data is serialized with ToString into the Profiles container and written to disk on a
 * background thread by Save. Upgrade lookups and the difficulty setting use the stored
 * "ProfileCurrent" index, while balance changes go through the CurrentProfile field.
 */
using System.Collections;
using System.Threading;
using UnityEngine;

public class HF_ProfileController : MonoBehaviour
{
    /// <summary>
    /// Fixed slot count; Start and OnDestroy index this many slot and delete buttons, and
    /// HF_SaveController also keeps three profile containers.
    /// </summary>
    private const int profilesNumber = 3;

    [SerializeField]
    private HF_UIMapController mapController;

    [SerializeField]
    private HF_Profile[] profiles;

    /// <summary>
    /// Set from the stored current index in Awake and by SetCurrentProfile; it stays null on a
    /// first launch until a profile is chosen.
    /// </summary>
    public HF_Profile CurrentProfile;
    /// <summary>
    /// Slot picked on the delete screen; HF_ProfileDeleteButton later passes it to DeleteProfile.
    /// </summary>
    [HideInInspector] public int deletedProfile;
    /// <summary>
    /// Slot the create screen will fill; HF_ProfileCreateButton reads it as the new profile's
    /// index.
    /// </summary>
    [HideInInspector] public int createdProfile;

    [SerializeField]
    private tk2dButton[] profileButtons;
    /// <summary>
    /// Box relative to each slot button that slot labels are fitted into; OnDrawGizmos draws it
    /// around the first button.
    /// </summary>
    public Bounds profileNameBounds = new Bounds(new Vector3(0.5f, 0.68f), new Vector3(24.32f, 3.45f));

    [SerializeField]
    private tk2dButton[] profileDeleteButtons;

    [SerializeField]
    private tk2dButton profileScreenButton;

    [SerializeField]
    private HF_UIScreenState stateAfterSelect;
    [SerializeField]
    private HF_UIScreenState createState;
    [SerializeField]
    private HF_UIScreenState deleteState;

    [SerializeField]
    private string createProfileLocalizationId = "Create Profile";

    /// <summary>
    /// Raised in Start, on a delete press and when the current profile changes.
    /// </summary>
    public System.Action ProfileChanged;

    public static HF_ProfileController Instance { get; private set; }

    public bool IsFirstLaunch = false;

    /// <summary>
    /// Makes ProfileCorruptedPopUp act only once for this controller's lifetime.
    /// </summary>
    private bool profileAlreadyCorrupted = false;

    private bool noProfiles = true;

    /// <summary>
    /// Returns the localized default name with suffix 1, or 2 if 1 is taken, or 3 if both are
    /// taken. For example, if "&lt;name&gt; 1" exists and "&lt;name&gt; 2" does not, the result is
    /// "&lt;name&gt; 2". Suffix 3 is returned without a check.
    /// </summary>
    public string GetNewName()
    {
        string name = HF_LocalizationController.Get("player_defalt_name");
        string newName = name + " 1";

        if (IsProfileNameExist(name + " 1"))
        {
            if (IsProfileNameExist(name + " 2"))
                newName = name + " 3";
            else
                newName = name + " 2";
        }

        return newName;
    }

    /// <summary>
    /// Only existing slots count, so a deleted slot's leftover name does not block reuse.
    /// </summary>
    private bool IsProfileNameExist(string name)
    {
        bool exist = false;

        for (int i = 0; i < profiles.Length; i++)
        {
            if (profiles[i].Exists && name == profiles[i].name)
            {
                exist = true;
            }
        }

        return exist;
    }

    /// <summary>
    /// Clears the singleton and removes every handler added in Start and Awake, so no callback
    /// reaches a destroyed controller; the null checks skip buttons that were already destroyed.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;

        StopAllCoroutines();
        CancelInvoke();

        for (int i = 0; i < profilesNumber; i++)
        {
            if (profileButtons[i])
                profileButtons[i].ButtonPressedEvent -= OnProfileButton;
            if (profileDeleteButtons[i])
                profileDeleteButtons[i].ButtonPressedEvent -= OnProfileDeleteButton;
        }

        if (profileScreenButton)
            profileScreenButton.ButtonPressedEvent -= OnProfileScreenButton;

        AdSystemBridge.OnPointsReceivedFunction -= this.UpdateBalanceThroughAdSystem;
    }

    void Awake()
    {
        HF_Chars.ParseCharsFile();

        Instance = this;

        // With fewer than three buttons of either kind the component is disabled, so Unity does
        // not call its Start, which indexes three of each.
        if (profileButtons.Length < 3 || profileDeleteButtons.Length < 3)
        {
            enabled = false;
        }

        bool noProfiles = true;
        // Fresh profile objects replace any assigned in the Inspector. For i = 1, slot i reads
        // keys such as "Profile1exists", "Profile1name" and "Profile1easyMode".
        profiles = new HF_Profile[profilesNumber];

        for (int i = 0; i < profilesNumber; i++)
        {
            profiles[i] = ScriptableObject.CreateInstance<HF_Profile>();

            bool exists = HF_SaveWrapper.Instance.GetInt("Profile" + i + "exists", 0, HF_SaveController.ContainerType.Auto) == 1 ? true : false;
            profiles[i].Exists = exists;
            if (exists)
            {
                noProfiles = false;
                profiles[i].name = HF_SaveWrapper.Instance.GetString("Profile" + i + "name", "", HF_SaveController.ContainerType.Auto);

                profiles[i].easyMode = HF_SaveWrapper.Instance.GetInt("Profile" + i + "easyMode", 0, HF_SaveController.ContainerType.Auto) == 1 ? true : false;

                profiles[i].index = i;
            }

            // Every slot, existing or not, parses its serialized "Data" string from its own
            // Profiles container; the slot's file path is passed to FromString along with it.
            ProfileDataReadResult loadResult = profiles[i].FromString(HF_SaveWrapper.Instance.GetString("Data", "", HF_SaveController.ContainerType.Profiles, i), HF_SaveController.Instance.GetProfilePath(i));

            // The PlayerPrefs key "Profile<i>" is set to 1 when a slot is created and to 0 on
            // delete. A read failure therefore raises the corruption popup only for a slot that
            // was created, and clearing the key keeps the popup from appearing again on the next
            // launch.
            if ((loadResult != ProfileDataReadResult.NoError) && PlayerPrefs.GetInt("Profile" + i) == 1)
            {
                Invoke("ProfileCorruptedPopUp", 0.1f);
                PlayerPrefs.SetInt("Profile" + i, 0);
            }

            // This runs on every pass, but only the last pass decides the result. A stored index
            // of -1 leaves no current profile and sets IsFirstLaunch; otherwise CurrentProfile
            // ends up as that slot.
            IsFirstLaunch = false;
            int currentProfile = HF_SaveWrapper.Instance.GetInt("ProfileCurrent", -1, HF_SaveController.ContainerType.CurrentProfile);
            if (currentProfile == -1)
            {
                IsFirstLaunch = true;
            }
            else
            {
                CurrentProfile = profiles[currentProfile];
            }
        }

        // If no slot exists and no corruption popup is queued, the create popup waits until the
        // first slot button is enabled.
        if (!IsInvoking("ProfileCorruptedPopUp"))
            if (noProfiles)
                profileButtons[0].OnEnabled += OnWindowEnabled;

        AdSystemBridge.OnPointsReceivedFunction += this.UpdateBalanceThroughAdSystem;
    }

    /// <summary>
    /// Unsubscribes first so the create popup is scheduled only once.
    /// </summary>
    void OnWindowEnabled()
    {
        profileButtons[0].OnEnabled -= OnWindowEnabled;
        Invoke("InvokeProfileCreatePopUp", 0.7f);
    }

    /// <summary>
    /// Queues the create screen as the next UI state and targets slot 0.
    /// </summary>
    void InvokeProfileCreatePopUp()
    {
        HF_UIController.Instance.nextState = createState;
        createdProfile = 0;
    }

    /// <summary>
    /// Runs after the corruption popup: it waits 0.7 s, then waits each frame while the info popup
    /// is showing, then opens the create screen 0.3 s later.
    /// </summary>
    IEnumerator ProfileCreationCo()
    {
        yield return new WaitForSeconds(0.7f);

        while (HF_UIController.Instance.CurrentState == HF_UIScreenState.InfoPopUp)
        {
            yield return null;
        }

        Invoke("InvokeProfileCreatePopUp", 0.3f);
    }

    /// <summary>
    /// Schedules the corruption popup only when no other UI state is queued.
    /// </summary>
    public void InvokeProfileCorruptedPopUp(float delay)
    {
        if (HF_UIController.Instance.nextState == HF_UIScreenState.Null)
            Invoke("ProfileCorruptedPopUp", delay);
    }

    void ProfileCorruptedPopUp()
    {
        // The flag is set before the create-screen check, so if the create screen is already open
        // the popup is dropped for good rather than retried.
        if (profileAlreadyCorrupted) return;

        profileAlreadyCorrupted = true;
        if (HF_UIController.Instance.CurrentState == HF_UIScreenState.CreateAccountPopUp) return;

        HF_UIController.Instance.ShowInfoPopUp(
            HF_LocalizationController.Instance.ProfileCorruptedLbl,
            HF_UIScreenState.InfoPopUp, false);

        StartCoroutine("ProfileCreationCo");
    }

    void ProfileFileIsTooShortPopUp()
    {
        HF_UIController.Instance.ShowInfoPopUp("profile_file_too_short", HF_UIScreenState.InfoPopUp, false);
    }

    /// <summary>
    /// Writes the slot's exists flag to both the Auto and Options containers, and its name and easy
    /// mode to Auto. It only updates the containers; Save writes the files.
    /// </summary>
    private void SaveProfile(int index)
    {
        HF_Profile profile = profiles[index];

        HF_SaveWrapper.Instance.SetInt("Profile" + index + "exists", profile.Exists ? 1 : 0, HF_SaveController.ContainerType.Auto);
        HF_SaveWrapper.Instance.SetInt("Profile" + index + "exists", profile.Exists ? 1 : 0, HF_SaveController.ContainerType.Options);

        HF_SaveWrapper.Instance.SetString("Profile" + index + "name", profile.name, HF_SaveController.ContainerType.Auto);

        HF_SaveWrapper.Instance.SetInt("Profile" + index + "easyMode", profile.easyMode ? 1 : 0, HF_SaveController.ContainerType.Auto);
    }

    /// <summary>
    /// Uses the stored "ProfileCurrent" index (0 if none) and updates that profile's easyMode in
    /// memory and in its container key, without calling Save.
    /// </summary>
    public void SetCurrentDifficulty(bool easy)
    {
        int currentProfile = HF_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HF_SaveController.ContainerType.CurrentProfile);

        profiles[currentProfile].easyMode = easy;

        HF_SaveWrapper.Instance.SetInt("Profile" + currentProfile + "easyMode", profiles[currentProfile].easyMode ? 1 : 0, HF_SaveController.ContainerType.Auto);
    }

    /// <summary>
    /// True only when a current profile is set and its slot exists.
    /// </summary>
    public bool HasAccount()
    {
        return !(CurrentProfile == null || !(CurrentProfile.Exists));
    }

    /// <summary>
    /// These subscriptions pair with the removals in OnDestroy. ProfileChanged is raised once here
    /// so listeners start with the loaded profile.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < profilesNumber; i++)
        {
            profileButtons[i].ButtonPressedEvent += OnProfileButton;
            profileDeleteButtons[i].ButtonPressedEvent += OnProfileDeleteButton;
        }

        profileScreenButton.ButtonPressedEvent += OnProfileScreenButton;

        if (ProfileChanged != null)
            ProfileChanged();
    }

    /// <summary>
    /// Coroutines can only start on an active object, so a press while it is inactive does nothing.
    /// </summary>
    public void OnProfileScreenButton(tk2dButton source)
    {
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(OnProfileScreenCoroutine());
    }

    /// <summary>
    /// Waits one frame, then refreshes the labels and delete buttons of all three slots.
    /// </summary>
    IEnumerator OnProfileScreenCoroutine()
    {
        yield return null;
        for (int i = 0; i < profilesNumber; i++)
        {
            UpdateVisual(i);
        }
    }

    /// <summary>
    /// Maps the pressed button to its slot. An existing slot becomes current and opens
    /// stateAfterSelect; an empty slot opens the create screen and is recorded in createdProfile.
    /// </summary>
    void OnProfileButton(tk2dButton source)
    {
        int index = -1;

        for (int i = 0; i < profilesNumber; i++)
        {
            if (profileButtons[i] == source)
            {
                index = i;
                break;
            }

        }

        // A sender that is not one of the slot buttons is ignored.
        if (index == -1)
        {
            return;
        }

        if (profiles[index].Exists)
        {
            SetCurrentProfile(index);
            HF_UIController.Instance.CurrentState = stateAfterSelect;
        }
        else
        {
            HF_UIController.Instance.CurrentState = createState;
            createdProfile = index;
        }

    }

    /// <summary>
    /// Only opens the delete screen and records the slot; the deletion itself happens when
    /// DeleteProfile is called.
    /// </summary>
    void OnProfileDeleteButton(tk2dButton source)
    {
        int index = -1;

        for (int i = 0; i < profilesNumber; i++)
        {
            if (profileDeleteButtons[i] == source)
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            return;
        }
        HF_UIController.Instance.CurrentState = deleteState;
        deletedProfile = index;

        if (ProfileChanged != null)
            ProfileChanged();

        // An empty slot is refreshed here because DeleteProfile returns early for it.
        if (!profiles[index].Exists)
            UpdateVisual(index);
    }

    /// <summary>
    /// Ignores out-of-range or empty slots. Otherwise it clears the profile's tutorial and
    /// game-over flags, its balance and every upgrade level, and marks it missing in both
    /// containers. It then locks its content, clears the PlayerPrefs creation flag, zeroes the
    /// per-region progress keys, refreshes the slot and saves all profiles.
    /// </summary>
    public void DeleteProfile(int index)
    {
        if (index >= profiles.Length) return;

        if (!profiles[index].Exists) return;

        if (HF_GameController.Instance)
            HF_GameController.Instance.LosingInRow = 0;

        profiles[index].GameOverThree = false;
        profiles[index].GameOverTwice = false;
        profiles[index].IsCanBuyFirstUpgrade = false;
        profiles[index].RefillZoneTutorial = false;
        profiles[index].NoItemsRefillZoneTutorial = false;
        profiles[index].Balance = 0;
        // Walks every pack, location and upgrade group of mapController for this slot.
        ResetUpgradeLevel(index);

        profiles[index].Exists = false;

        HF_SaveWrapper.Instance.SetInt("Profile" + index + "exists", 0, HF_SaveController.ContainerType.Auto);
        HF_SaveWrapper.Instance.SetInt("Profile" + index + "exists", 0, HF_SaveController.ContainerType.Options);

        profiles[index].LockEverything();

        PlayerPrefs.SetInt("Profile" + index, 0);

        HF_SaveWrapper.Instance.SetInt("AmericaBtnactiveLocationIndex", 0, HF_SaveController.ContainerType.Profiles, index);
        HF_SaveWrapper.Instance.SetInt("EuropeBtnactiveLocationIndex", 0, HF_SaveController.ContainerType.Profiles, index);
        HF_SaveWrapper.Instance.SetInt("AsiaBtnactiveLocationIndex", 0, HF_SaveController.ContainerType.Profiles, index);
        HF_SaveWrapper.Instance.SetInt("triggerCounterAfrica", 0, HF_SaveController.ContainerType.Profiles, index);
        HF_SaveWrapper.Instance.SetInt("triggerCounterAustralia", 0, HF_SaveController.ContainerType.Profiles, index);

        UpdateVisual(index);
        Save();
    }

    /// <summary>
    /// The delete button shows only for an existing slot. Every text mesh under the slot button,
    /// inactive ones included, gets the profile name or the localized create label, fitted to
    /// profileNameBounds.
    /// </summary>
    void UpdateVisual(int index)
    {
        if (index >= profiles.Length) return;

        profileDeleteButtons[index].gameObject.SetActive(profiles[index].Exists);

        var tms = profileButtons[index].gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

        foreach (var textMesh in tms)
        {
            string label;
            if (profiles[index].Exists)
            {
                label = profiles[index].name;
            }
            else
            {
                label = HF_LocalizationController.Get(createProfileLocalizationId);
            }

            HF_UICurrentProfileToText.SetText(label, textMesh, profileNameBounds);
        }
    }

    /// <summary>
    /// Returns false when any existing profile already has exactly this name; an empty slot's old
    /// name does not count.
    /// </summary>
    public bool CheckName(string name)
    {
        foreach (var item in profiles)
        {
            if (item.Exists && item.name == name)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Indexes at or past the slot count return false.
    /// </summary>
    public bool ProfileExists(int index)
    {
        if (index >= profiles.Length) return false;

        if (!profiles[index].Exists) return false;

        return true;
    }

    /// <summary>
    /// Puts a new profile into an empty slot, writes its flags, refreshes the button and saves. It
    /// does nothing for a slot in use or for a profile whose Exists is false, so the caller sets
    /// Exists first.
    /// </summary>
    public void SetProfile(HF_Profile profile, int index)
    {
        if (index >= profiles.Length) return;

        if (profiles[index].Exists) return;

        if (!profile.Exists) return;

        profiles[index] = profile;
        SaveProfile(index);
        UpdateVisual(index);
        Save();
    }

    /// <summary>
    /// IsFirstLaunch is cleared even when the call returns early. Reselecting the current profile
    /// returns before the stored index, balance display, ProfileChanged and Save.
    /// </summary>
    public void SetCurrentProfile(int index)
    {
        IsFirstLaunch = false;

        if (index >= profiles.Length) return;

        if (!profiles[index].Exists) return;

        if (CurrentProfile == profiles[index]) {
            return;
        }

        CurrentProfile = profiles[index];
        // GetUpgradeLevel, SetUpgradeLevel and SetCurrentDifficulty read this stored index.
        HF_SaveWrapper.Instance.SetInt("ProfileCurrent", index, HF_SaveController.ContainerType.CurrentProfile);

        HF_UIController.Instance.UpdateBalance(CurrentProfile.Balance);

        if (HF_GameController.Instance)
            HF_GameController.Instance.LosingInRow = 0;

        if (ProfileChanged != null)
            ProfileChanged();

        Save();
    }

    private void SaveCurrentProfile()
    {
        SaveProfile(HF_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HF_SaveController.ContainerType.CurrentProfile));
    }

    /// <summary>
    /// A pack or location of -1 falls back to the map's current one; the profile is the stored
    /// current index, or 0 if none is stored.
    /// </summary>
    public int GetUpgradeLevel(HF_UpgradeGroup group, int pack = -1, int location = -1)
    {
        var index = HF_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HF_SaveController.ContainerType.CurrentProfile);
        if (location == -1)
        {
            location = HF_UIMapController.Instance.CurrentLocation;
        }

        if (pack == -1)
        {
            pack = HF_UIMapController.Instance.CurrentPack;
        }

        return profiles[index].PackSaveDatas[pack].LocationSaveDatas[location].GetUpgradeLevel(group);
    }

    /// <summary>
    /// Uses the same fallbacks as GetUpgradeLevel, and a profile index of -1 means the stored
    /// current one. It changes memory only.
    /// </summary>
    public void SetUpgradeLevel(HF_UpgradeGroup group, int level, int profileIndex = -1, int pack = -1, int location = -1)
    {
        if (profileIndex == -1)
        {
            profileIndex = HF_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HF_SaveController.ContainerType.CurrentProfile);
        }

        if (location == -1)
        {
            location = HF_UIMapController.Instance.CurrentLocation;
        }

        if (pack == -1)
        {
            pack = HF_UIMapController.Instance.CurrentPack;
        }

        profiles[profileIndex].PackSaveDatas[pack].LocationSaveDatas[location].SetUpgradeLevel(group, level);
    }

    /// <summary>
    /// Sets level 0 for every HF_UpgradeGroup value in every location of every pack, using the pack
    /// and location number fields as indexes.
    /// </summary>
    public void ResetUpgradeLevel(int profileIndex)
    {
        foreach (var pack in mapController.packs)
            foreach (var location in pack.locations)
                foreach (HF_UpgradeGroup group in System.Enum.GetValues(typeof(HF_UpgradeGroup)))
                    SetUpgradeLevel(group, 0, profileIndex, pack.number, location.number);
    }

    /// <summary>
    /// Each call starts a new thread; the lock below makes overlapping calls wait their turn, so
    /// the last save writes the latest changes.
    /// </summary>
    public void Save()
    {
        Thread saveThread = new Thread(SaveThread);
        saveThread.Start();
    }

    /// <summary>
    /// Lock object shared by every SaveThread call.
    /// </summary>
    readonly object saving = new object();

    /// <summary>
    /// One save thread writes at a time.
    /// </summary>
    void SaveThread()
    {
        lock (saving)
        {
            for (int i = 0; i < profilesNumber; i++)
            {
                // Serializes every slot, deleted ones included, into its Profiles container before
                // the files are written.
                HF_SaveWrapper.Instance.SetString("Data", profiles[i].ToString(), HF_SaveController.ContainerType.Profiles, i);
            }
            HF_SaveController.Instance.Save();
        }
    }

    /// <summary>
    /// Allows a purchase that leaves the balance at exactly zero: with a balance of 100, a price of
    /// 100 returns true and 101 returns false. It needs a current profile.
    /// </summary>
    public bool CanBuy(int itemPrice)
    {
        if (CurrentProfile.Balance - itemPrice >= 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Subtracts without checking CanBuy and without saving.
    /// </summary>
    public void Bought(int itemPrice)
    {
        CurrentProfile.Balance -= itemPrice;
    }

    public void AddToBalance(int toAdd)
    {
        CurrentProfile.Balance += toAdd;
    }

    public string GetDefaultLanguage()
    {
        return LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
    }

    /// <summary>
    /// Handles a count from the ad system. A count of 1 sets the "freeLevelIsInstalled" preference
    /// and shows a thanks popup; any other value is added to the balance and saved, so 50 adds 50.
    /// Any exception, including a null current profile, makes it return false instead of throwing.
    /// </summary>
    private bool UpdateBalanceThroughAdSystem(int count)
    {
        try
        {
            if (count != 1)
            {
                CurrentProfile.Balance += count;
                Save();
            }
            else
            {
                PlayerPrefs.SetInt("freeLevelIsInstalled", 1);
                HF_UIController.Instance.ShowInfoPopUp("msg_thanksDownloading", HF_UIScreenState.InfoPopUp, false);
            }
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Draws the name box in red in the editor, offset by the first slot button's world position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        Gizmos.DrawWireCube(this.profileNameBounds.center + profileButtons[0].transform.position,
            this.profileNameBounds.size);
    }
}
