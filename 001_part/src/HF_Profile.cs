/*
 * Holds one player profile's progress and settings, and converts it to a single text record and
 * back. Progress lives in PackSaveDatas, a pack → location → level tree reached through
 * index-based getters and setters. Offer unlock flags and achievement data do not go into the
 * record; they are written straight to HF_SaveWrapper under per-profile keys. ToString writes
 * flags, then 'p'-separated fields, then per-pack blocks each ended by 'r', then the language
 * ended by '*', then offer trigger pairs, and finally an XOR check character. FromString must read
 * exactly that order back, and LockEverything returns the progress and offer state to a fresh
 * start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class HF_Profile : ScriptableObject
{
    /// <summary>
    /// One entry per pack, created with six slots in the constructor. ToString and FromString walk
    /// it in array order, so slot count and order must match between writing and reading.
    /// </summary>
    public HF_PackSaveData[] PackSaveDatas;

    /// <summary>
    /// Read only by FromString: when true, a stored edition that differs from HF_Constants.edition
    /// makes the read fail as corrupted.
    /// </summary>
    public bool Exists = false;

    /// <summary>
    /// Part of every HF_SaveWrapper key for offers and achievements, and passed to
    /// ClearAchievements, so two profiles with the same index share those stored values.
    /// </summary>
    public int index;
    public string name;
    public bool easyMode;

    /// <summary>
    /// Both flags are saved as the characters at positions 6 and 7 of the record.
    /// </summary>
    public bool isRelaxTutorialShowed;
    public bool shouldShowRelaxTutorial;
    /// <summary>
    /// The three relax tutorial numbers are saved as their own 'p' fields after the two offer
    /// dates, in the order level, location, pack.
    /// </summary>
    public int RelaxTutorialLevel;
    public int RelaxTutorialLocation;
    public int RelaxTutorialPack;

    /// <summary>
    /// Saved right after the balance; FromString compares it against HF_Constants.edition when
    /// Exists is set.
    /// </summary>
    public int edition;
    //***Offers Data***
    public int PackToEnable = -1;
    /// <summary>
    /// These four start at -1, LockEverything puts them back to -1, and each is saved as its own
    /// 'p' field in this order.
    /// </summary>
    public int PackToComplete = -1;

    public int LocationToUnlock = -1;
    public int PackForLocationToUnlock = -1;
    /// <summary>
    /// LockEverything resets this to 0, not -1.
    /// </summary>
    public int OfferShowLevelDelay;

    /// <summary>
    /// Saved with each entry followed by 't' and the list closed by 'p', so an entry containing
    /// either letter would be split differently when read back.
    /// </summary>
    public List<string> 		TriggerList = new List<string>();
    /// <summary>
    /// Holds the default DateTime until assigned. Both dates are written with DateTime.ToString and
    /// read with DateTime.Parse, which use the current culture, so they round-trip only under the
    /// same culture settings.
    /// </summary>
    public DateTime 		AfricaOfferStartDate = new DateTime();
    public DateTime 		AustraliaOfferStartDate = new DateTime();
    /// <summary>
    /// Written as two '0'/'1' characters right after the last pack block; FromString reads them
    /// only when that position holds '0' or '1'.
    /// </summary>
    public bool Hawaii14Unlocked;
    public bool Hawaii15Unlocked;


    /// <summary>
    /// Starts with every key set to true, and LockEverything rebuilds the same table, so the two
    /// lists must be kept in step. Saved as key^value pairs joined by '&amp;', so keys must not
    /// contain '^' or '&amp;'; a repeated key in a record makes FromString fail as corrupted.
    /// </summary>
    public Dictionary<string, bool> offerTriggers = new Dictionary<string, bool>()
    {
        { "BUY_AMERICA_1", true },
		{ "BUY_AMERICA_2", true },
		{ "BUY_AMERICA_3", true },
		{ "BUY_AMERICA_4", true },
		{ "BUY_AMERICA_5", true },
		{ "BUY_AMERICA_6_ENDDEMO", true },
        { "BUY_AMERICA_7_ENDDEMO", true },
		{ "BUY_EUROPE_1" , true },
		{ "BUY_EUROPE_2", true },
		{ "BUY_EUROPE_3", true },
		{ "BUY_ASIA_1", true },
		{ "BUY_ASIA_2", true },
    };

    /// <summary>
    /// Changed through the Balance property, including by FromString, so the clamp and UI update
    /// always apply.
    /// </summary>
    private int balance;
    private string date;
    private string language;
    private bool isFullscreen;
    private bool isFirstLaunchOfFirstLevel;
    private bool isMouseSystem;
    private float musicVolume;
    private float soundsVolume;
    private bool gameOverTwice;
    private bool gameOverThree;
    private bool isCanBuyFirstUpgrade;

    /// <summary>
    /// Requires HF_ProfileController.Instance to exist, since the default language comes from it.
    /// Every pack slot gets a fresh HF_PackSaveData so later lookups do not meet a null pack.
    /// Volumes start at 50, and the first-level and mouse flags start true.
    /// </summary>
    public HF_Profile()
    {
        PackSaveDatas = new HF_PackSaveData[6];

        language = HF_ProfileController.Instance.GetDefaultLanguage();
        isFirstLaunchOfFirstLevel = true;
        isMouseSystem = true;
        musicVolume = 50f;
        soundsVolume = 50f;

        for(int i = 0; i < PackSaveDatas.Length; i++)
        {
            PackSaveDatas[i] = new HF_PackSaveData();
        }
    }

    public int Balance
    {
        get { return balance; }
        set
        {
            // Negative values clamp to zero, so setting -5 stores and shows 0.
            if (value < 0)
                value = 0;

            balance = value;

            // The UI is told only when HF_UIController.Instance is present, so the balance can be
            // set before the UI exists.
            if (HF_UIController.Instance)
                HF_UIController.Instance.UpdateBalance(value);
        }
    }

    /// <summary>
    /// Pack 0 always reports unlocked whatever its stored flag says; other packs read the flag. An
    /// index outside PackSaveDatas throws.
    /// </summary>
    public bool IsPackUnlocked(int packNumber)
    {
        if (packNumber == 0)
            return true;
        else
            return this.PackSaveDatas[packNumber].Unlocked;
    }

    public bool IsPackFinished(int packNumber)
    {
        return this.PackSaveDatas[packNumber].Finished;
    }

    /// <summary>
    /// Location 0 of an unlocked pack is open without its own flag. Any other location, or location
    /// 0 of a locked pack, falls back to the stored flag.
    /// </summary>
    public bool IsLocationUnlocked(int packNumber, int locationNumber)
    {
        if (IsPackUnlocked(packNumber) && locationNumber == 0)
            return true;
        else
            return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].Unlocked;
    }

    /// <summary>
    /// Level 0 is open when its pack and location are open; otherwise the stored level flag
    /// decides. IsLevelUnlocked(0, 0, 0) is therefore true on a fresh profile, because pack 0 and
    /// its location 0 already count as unlocked.
    /// </summary>
    public bool IsLevelUnlocked(int packNumber, int locationNumber, int levelNumber)
    {
        if (IsPackUnlocked(packNumber) && IsLocationUnlocked(packNumber, locationNumber) && levelNumber == 0)
            return true;
        else
            return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Unlocked;
    }

    public void UnlockPack(int packNumber)
    {
        this.PackSaveDatas[packNumber].Unlocked = true;
    }

    public void FinishPack(int packNumber)
    {
        this.PackSaveDatas[packNumber].Finished = true;
    }

    public void UnlockLocation(int packNumber, int locationNumber)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].Unlocked = true;
    }

    public void UnlockLevel(int packNumber, int locationNumber, int levelNumber)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Unlocked = true;
    }

    /// <summary>
    /// LockEverything writes -1 here, so -1 marks a level with no recorded score.
    /// </summary>
    public void SetScore(int packNumber, int locationNumber, int levelNumber, int score)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Score = score;
    }

    public int GetScore(int packNumber, int locationNumber, int levelNumber)
    {
        return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Score;
    }

    /// <summary>
    /// SetStarTarget reads this flag, so set it before marking a star on the same level if that
    /// star should not count toward the achievement.
    /// </summary>
    public void SetRelaxed(int packNumber, int locationNumber, int levelNumber, bool relaxed)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Relaxed = relaxed;
    }

    public bool GetRelaxed(int packNumber, int locationNumber, int levelNumber)
    {
        return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Relaxed;
    }

    /// <summary>
    /// The lock methods only clear stored flags; IsPackUnlocked(0) stays true even after
    /// LockPack(0).
    /// </summary>
    public void LockPack(int packNumber)
    {
        this.PackSaveDatas[packNumber].Unlocked = false;
    }

    public void LockLocation(int packNumber, int locationNumber)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].Unlocked = false;
    }

    public void LockLevel(int packNumber, int locationNumber, int levelNumber)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Unlocked = false;
    }

    public void UnFinishPack(int packNumber)
    {
        this.PackSaveDatas[packNumber].Finished = false;
    }

    /// <summary>
    /// Like the score, LockEverything resets this to -1.
    /// </summary>
    public void SetLostCustomers(int packNumber, int locationNumber, int levelNumber, int score)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].LostCustomers = score;
    }

    public int GetLostCustomers(int packNumber, int locationNumber, int levelNumber)
    {
        return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].LostCustomers;
    }

    public string GetDate()
    {
        return this.date;
    }

    /// <summary>
    /// Stores today's date at midnight as text in the current culture format. Before SetDate or
    /// FromString runs the field is null, and ToString writes it as an empty field.
    /// </summary>
    public void SetDate()
    {
        this.date = DateTime.Now.Date.ToString();
    }

    public void ResetDate()
    {
        this.date = string.Empty;
    }

    public void SetPackUnlockAnimation(int packNumber, bool value)
    {
        this.PackSaveDatas[packNumber].UnlockAnimation = value;
    }

    public bool GetPackUnlockAnimation(int packNumber)
    {
        return this.PackSaveDatas[packNumber].UnlockAnimation;
    }

    public void SetPackCompletedAnimation(int packNumber, bool value)
    {
        this.PackSaveDatas[packNumber].CompletedAnimation = value;
    }

    public bool GetPackCompletedAnimation(int packNumber)
    {
        return this.PackSaveDatas[packNumber].CompletedAnimation;
    }

    /// <summary>
    /// Complete, Finished and Purchased are separate stored flags; setting one leaves the others
    /// unchanged.
    /// </summary>
    public void SetPackComplete(int packNumber, bool value)
    {
        this.PackSaveDatas[packNumber].Complete = value;
    }

    public bool GetPackPurchase(int packNumber)
    {
        return this.PackSaveDatas[packNumber].Purchased;
    }

    public void SetPackPurchase(int packNumber, bool value)
    {
        this.PackSaveDatas[packNumber].Purchased = value;
    }

    public bool GetPackComplete(int packNumber)
    {
        return this.PackSaveDatas[packNumber].Complete;
    }

    /// <summary>
    /// Offer flags bypass the text record and are stored as 1 or 0 under a per-profile key; for
    /// index 2 and offer 1 the key is "Profile2Offer1Unlocked".
    /// </summary>
    public void SetOfferUnlocked(int offerIndex, bool value)
    {
        HF_SaveWrapper.Instance.SetInt("Profile" + this.index + "Offer" + offerIndex + "Unlocked", value ? 1 : 0, HF_SaveController.ContainerType.Auto);
    }

    /// <summary>
    /// Returns true only when the stored int is exactly 1.
    /// </summary>
    public bool GetOfferUnlocked(int offerIndex)
    {
        return HF_SaveWrapper.Instance.GetInt("Profile" + this.index + "Offer" + offerIndex + "Unlocked") == 1;
    }

    public void SetOfferUnlockedAnimation(int offerIndex, bool value)
    {
        HF_SaveWrapper.Instance.SetInt("Profile" + this.index + "Offer" + offerIndex + "UnlockedAnimation", value ? 1 : 0, HF_SaveController.ContainerType.Auto);
    }

    public bool GetOfferUnlockedAnimation(int offerIndex)
    {
        return HF_SaveWrapper.Instance.GetInt("Profile" + this.index + "Offer" + offerIndex + "UnlockedAnimation") == 1;
    }

    /// <summary>
    /// Resets packs, locations, levels, cutscenes, the first two offers, achievements and offer
    /// bookkeeping. Balance, language, volumes, fullscreen, the Hawaii flags and the relax tutorial
    /// fields keep their values.
    /// </summary>
    public void LockEverything()
    {
        // The bounds 6, 7 and 15 must not exceed the sizes of the pack, location and level arrays,
        // or indexing throws.
        for (int p = 0; p < 6; p++)
        {
            LockPack(p);
            SetPackUnlockAnimation(p, false);
            // Unlike the other pack flags, the completed-animation flag is set to true here.
            SetPackCompletedAnimation(p, true);
            SetPackComplete(p, false);
            UnFinishPack(p);

            for (int l = 0; l < 7; l++)
            {
                LockLocation(p, l);
                // Clears the per-location cutscene flag.
                CutscenePlayed(p, l, false);

                for (int lvl = 0; lvl < 15; lvl++)
                {
                    LockLevel(p, l, lvl);
                    // Score and lost customers are set to -1 rather than 0.
                    SetScore(p, l, lvl, -1);
                    SetRelaxed(p, l, lvl, false);
                    // Passing false never touches the OneGoldStar achievement.
                    SetStarTarget(p, l, lvl, false);
                    SetTarget(p, l, lvl, false);
                    SetLostCustomers(p, l, lvl, -1);
                    SetTutorial(p, l, lvl, false);
                }
            }
            // Location 21 is the key that CutscenePlayed maps to the pack's FinalCutscenePlayed
            // flag.
            CutscenePlayed(p, 21, false);
        }

        // Only offers 0 and 1 are reset.
        for (int i = 0; i < 2; i++)
        {
            SetOfferUnlocked(i, false);
            SetOfferUnlockedAnimation(i, false);
        }
        ResetDate();
        HF_AchievementsController.Instance.ClearAchievements(index);
        PackToEnable = -1;
        PackToComplete = -1;
        LocationToUnlock = -1;
        OfferShowLevelDelay = 0;
        // A new list is assigned instead of clearing the old one, so any reference taken earlier
        // keeps its old entries.
        TriggerList = new System.Collections.Generic.List<string>();
        AfricaOfferStartDate = new DateTime();
        AustraliaOfferStartDate = new DateTime();
        PackForLocationToUnlock = -1;
        IsFirstLaunchOfFirstLevel = true;
        // Must stay identical to the field initializer so a reset profile matches a new one.
        offerTriggers = new Dictionary<string, bool>()
            {
                { "BUY_AMERICA_1", true },
                { "BUY_AMERICA_2", true },
                { "BUY_AMERICA_3", true },
                { "BUY_AMERICA_4", true },
                { "BUY_AMERICA_5", true },
                { "BUY_AMERICA_6_ENDDEMO", true },
                { "BUY_AMERICA_7_ENDDEMO", true },
                { "BUY_EUROPE_1" , true },
                { "BUY_EUROPE_2", true },
                { "BUY_EUROPE_3", true },
                { "BUY_ASIA_1", true },
                { "BUY_ASIA_2", true },
            };
    }

    public string Language
    {
        get { return language; }
        set { language = value; }
    }

    public bool IsFullscreen
    {
        get { return isFullscreen; }
        set { isFullscreen = value; }
    }

    public bool IsFirstLaunchOfFirstLevel
    {
        get { return isFirstLaunchOfFirstLevel; }
        set { isFirstLaunchOfFirstLevel = value; }
    }

    public bool IsMouseSystem
    {
        get { return isMouseSystem; }
        set { isMouseSystem = value; }
    }

    public float MusicVolume
    {
        get { return musicVolume; }
        set { musicVolume = value; }
    }

    public float SoundsVolume
    {
        get { return soundsVolume; }
        set { soundsVolume = value; }
    }

    public bool GetStarTarget(int packNumber, int locationNumber, int levelNumber)
    {
        return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].StarTarget;
    }

    public void SetStarTarget(int packNumber, int locationNumber, int levelNumber, bool reached)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].StarTarget = reached;

        // A star earned on a relaxed level is stored but does not count toward the achievement.
        if (!this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Relaxed)
        {
            if (reached)
            {
                // Each call with reached set to true adds one to every OneGoldStar entry, even if
                // the flag was already set.
                foreach (HF_Achievement achi in HF_AchievementsController.Instance.achievements)
                {
                    if (achi.ID == HF_AchievementsController.AchievementIDs.OneGoldStar)
                    {
                        achi.Progress++;
                    }
                }
            }
        }
    }

    public bool GetTarget(int packNumber, int locationNumber, int levelNumber)
    {
        return this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Target;
    }

    public void SetTarget(int packNumber, int locationNumber, int levelNumber, bool reached)
    {
        this.PackSaveDatas[packNumber].LocationSaveDatas[locationNumber].LevelSaveDatas[levelNumber].Target = reached;
    }

    public bool GetTutorial(int pack, int location, int levelNumber)
    {
        return PackSaveDatas[pack].LocationSaveDatas[location].LevelSaveDatas[levelNumber].Tutorial;
    }

    public void SetTutorial(int pack, int location, int levelNumber, bool reached)
    {
        PackSaveDatas[pack].LocationSaveDatas[location].LevelSaveDatas[levelNumber].Tutorial = reached;
    }

    /// <summary>
    /// The key is "Profile" + profile index + "Achievement" + enum name + "Progress"; for index 1
    /// and OneGoldStar that is "Profile1AchievementOneGoldStarProgress". An _index of -1 means this
    /// profile, which lets a caller write another profile's value. The getter reads this profile
    /// only.
    /// </summary>
    public void SetAchievementProgress(HF_AchievementsController.AchievementIDs id, float progress, int _index = -1)
    {
        if (_index == -1)
            _index = index;
        HF_SaveWrapper.Instance.SetFloat("Profile" + _index + "Achievement" + id.ToString() + "Progress", progress, HF_SaveController.ContainerType.Auto);
    }

    public float GetAchievementProgress(HF_AchievementsController.AchievementIDs id)
    {
        return HF_SaveWrapper.Instance.GetFloat("Profile" + this.index + "Achievement" + id.ToString() + "Progress");
    }

    /// <summary>
    /// The state is stored as 1 or 0 under the same key pattern, ending in "State".
    /// </summary>
    public void SetAchievementState(HF_AchievementsController.AchievementIDs id, bool state, int _index = -1)
    {
        if (_index == -1)
            _index = index;
        HF_SaveWrapper.Instance.SetInt("Profile" + _index + "Achievement" + id.ToString() + "State", state ? 1 : 0, HF_SaveController.ContainerType.Auto);
    }

    public bool GetAchievementState(HF_AchievementsController.AchievementIDs id)
    {
        return HF_SaveWrapper.Instance.GetInt("Profile" + this.index + "Achievement" + id.ToString() + "State") == 1;
    }

    public bool IsCutscenePlayed(int pack, int location)
    {
        // Location 21 addresses the pack's final cutscene flag instead of the location array.
        if (location == 21)
            return this.PackSaveDatas[pack].FinalCutscenePlayed;

        return this.PackSaveDatas[pack].LocationSaveDatas[location].CutscenePlayed;
    }

    public void CutscenePlayed(int pack, int location, bool played = true)
    {
        if (location == 21)
            this.PackSaveDatas[pack].FinalCutscenePlayed = played;
        else
            this.PackSaveDatas[pack].LocationSaveDatas[location].CutscenePlayed = played;
    }

    public bool GameOverTwice
    {
        get { return gameOverTwice; }
        set { gameOverTwice = value; }
    }

    public bool GameOverThree
    {
        get { return gameOverThree; }
        set { gameOverThree = value; }
    }

    /// <summary>
    /// The getter returns true and the setter discards its value; neither property is part of the
    /// saved record.
    /// </summary>
    public bool RefillZoneTutorial
    {
        get { return true; }
        set { }
    }

    public bool NoItemsRefillZoneTutorial
    {
        get { return true; }
        set { }
    }

    public bool IsCanBuyFirstUpgrade
    {
        get { return isCanBuyFirstUpgrade; }
        set { isCanBuyFirstUpgrade = value; }
    }

    /// <summary>
    /// The layout written here is exactly what FromString expects, so any added or reordered field
    /// must change both methods together.
    /// </summary>
    public override string ToString()
    {
        // These six flags occupy positions 0 to 5 in the same order FromString reads them.
        string str = ((isFullscreen) ? "1" : "0") + ((isFirstLaunchOfFirstLevel) ? "1" : "0") + ((isMouseSystem) ? "1" : "0") + ((gameOverTwice) ? "1" : "0") + ((gameOverThree) ? "1" : "0") + ((isCanBuyFirstUpgrade) ? "1" : "0");
        str += isRelaxTutorialShowed ? "1" : "0";
        str += shouldShowRelaxTutorial ? "1" : "0";
        // The balance follows the eight flag characters with no separator. With flags "10100100",
        // balance 250 and edition 3, the record starts "10100100250p3p".
        str += balance.ToString();
        str += "p";
        str += edition;
        str += "p";
        str += date;
        str += "p";
        // float.ToString uses the current culture, matching the float.Parse in FromString.
        str += musicVolume.ToString();
        str += "p";
        str += soundsVolume.ToString();
        str += "p";
        str += PackToEnable.ToString();
        str += "p";
        str += PackToComplete.ToString();
        str += "p";
        str += LocationToUnlock.ToString();
        str += "p";
        str += PackForLocationToUnlock.ToString();
        str += "p";
        str += OfferShowLevelDelay.ToString();
        str += "p";
        foreach (string t in TriggerList)
        {
            str += t;
            str += "t";
        }
        str += "p";
        str += AfricaOfferStartDate.ToString();
        str += "p";
        str += AustraliaOfferStartDate.ToString();

        str += "p";
        str += RelaxTutorialLevel.ToString();
        str += "p";
        str += RelaxTutorialLocation.ToString();
        str += "p";
        str += RelaxTutorialPack.ToString();
        str += "p";

        foreach (HF_PackSaveData pack in PackSaveDatas)
        {
            // Each pack block ends with 'r', so a pack's own text must not contain 'r'.
            str += pack.ToString();
            str += "r";
        }
        // The two Hawaii flags are appended as characters straight after the last 'r'.
        str += Hawaii14Unlocked ? '1' : '0';
        str += Hawaii15Unlocked ? '1' : '0';
        str += language;
        str += "*";
        string offerTrg = string.Empty;
        foreach (KeyValuePair<string,bool> kvp in offerTriggers)
        {
            offerTrg += kvp.Key + "^" + (kvp.Value ? "1" : "0") + "&";
        }
        // Drops the trailing '&'. This relies on offerTriggers holding at least one entry.
        offerTrg = offerTrg.Remove(offerTrg.Length - 1);
        str += offerTrg;

        //Check byte
        char o = str[0];
        // XOR of every character so far is appended as one character. For the text "10" the check
        // is '1' (0x31) ^ '0' (0x30) = 0x01. FromString recomputes it over all but the last
        // character, so any single changed character makes the two differ.
        for (int i = 1; i < str.Length; i++)
        {
            o ^= str[i];
        }
        str += o;
        return str;
    }

    /// <summary>
    /// Returns a result code instead of throwing. On any failure it marks a corrupted file and
    /// recreates the file at filePath.
    /// </summary>
    public ProfileDataReadResult FromString(string str, string filePath)
    {
        ProfileDataReadResult result = ProfileDataReadResult.NoError;
        try
        {
            // The messages thrown here must match the strings tested in the catch block, or the
            // result code changes.
            if (str.Length < 6)
                throw new Exception("str.Length < 6");

            // Recomputes the check over every character except the stored check character at the
            // end.
            char check = str[0];
            for (int i = 1; i < str.Length - 1; i++)
            {
                check ^= str[i];
            }
            if (check != str[str.Length - 1])
                throw new Exception("Corrupted save file");

            // Reads the eight leading flag characters in the order ToString wrote them.
            isFullscreen = str[0] == '1';
            isFirstLaunchOfFirstLevel = str[1] == '1';
            isMouseSystem = str[2] == '1';
            gameOverTwice = str[3] == '1';
            gameOverThree = str[4] == '1';
            isCanBuyFirstUpgrade = str[5] == '1';
            isRelaxTutorialShowed = str[6] == '1';
            shouldShowRelaxTutorial = str[7] == '1';

            string balanceString = string.Empty;
            // The balance text starts at position 8, right after the flags.
            int lastSeparatorIndex = 8;
            for (int i = lastSeparatorIndex; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    balanceString += str[i];
            }
            // Goes through Balance, so the clamp and UI update apply. An empty or non-numeric
            // field makes int.Parse throw, which ends as ProfileFileCorrupted.
            Balance = int.Parse(balanceString);

            string editionString = string.Empty;
            // Each field loop starts one past lastSeparatorIndex, collects characters until the
            // next 'p' and moves lastSeparatorIndex onto it; the following loop depends on that
            // update.
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    editionString += str[i];
            }
            edition = int.Parse(editionString);

            // An existing profile whose edition differs from the current one is rejected as
            // corrupted.
            if (Exists && edition != (int)HF_Constants.edition)
                throw new Exception("Corrupted save file");

            string dateString = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    dateString += str[i];
            }
            // Kept as raw text; it is not parsed as a date.
            this.date = dateString;

            //Sounds
            string musicVolumeString = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    musicVolumeString += str[i];
            }
            // float.Parse uses the current culture, matching how ToString wrote the value.
            MusicVolume = float.Parse(musicVolumeString);

            string soundsVolumeString = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    soundsVolumeString += str[i];
            }
            SoundsVolume = float.Parse(soundsVolumeString);

            //Offers
            string packEnable = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    packEnable += str[i];
            }
            PackToEnable = int.Parse(packEnable);

            string packCompl = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    packCompl += str[i];
            }
            PackToComplete = int.Parse(packCompl);

            string locationToUnlock = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    locationToUnlock += str[i];
            }
            LocationToUnlock = int.Parse(locationToUnlock);

            string packLocationToUnlock = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    packLocationToUnlock += str[i];
            }
            PackForLocationToUnlock = int.Parse(packLocationToUnlock);

            string showOffer = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    showOffer += str[i];
            }
            OfferShowLevelDelay = int.Parse(showOffer);

            List<string> offerTriggerList = new List<string>();
            string offerTrigger = string.Empty;
            // Each 't' closes one entry and 'p' closes the list, so "AtBtp" yields ["A", "B"].
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                if (str[i] == 't')
                {
                    offerTriggerList.Add(offerTrigger);
                    offerTrigger = string.Empty;
                }
                else
                    offerTrigger += str[i];
            }
            TriggerList = offerTriggerList;


            string startDateAfrOffer = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    startDateAfrOffer += str[i];
            }

            // Uses DateTime.Parse with the current culture, matching the DateTime.ToString that
            // wrote it.
            AfricaOfferStartDate = DateTime.Parse(startDateAfrOffer);

            string startDateAusOffer = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    startDateAusOffer += str[i];
            }

            AustraliaOfferStartDate = DateTime.Parse(startDateAusOffer);

            string relaxLevel = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    relaxLevel += str[i];
            }

            RelaxTutorialLevel = int.Parse(relaxLevel);

            string relaxLocation = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    relaxLocation += str[i];
            }

            RelaxTutorialLocation = int.Parse(relaxLocation);

            string relaxPack = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == 'p')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    relaxPack += str[i];
            }

            RelaxTutorialPack = int.Parse(relaxPack);

            // Reads one block per pack slot in array order, each ending at 'r'. The text handed to
            // pack.FromString excludes the 'r'.
            foreach (HF_PackSaveData pack in PackSaveDatas)
            {
                string packData = string.Empty;
                for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
                {
                    if (str[i] == 'r')
                    {
                        lastSeparatorIndex = i;
                        break;
                    }
                    else
                        packData += str[i];
                }
                pack.FromString(packData);
            }
            // The Hawaii flags are read only when present. Otherwise both keep their current
            // values and reading moves straight on to the language.
            if (str[lastSeparatorIndex + 1] == '0' || str[lastSeparatorIndex + 1] == '1')
            {
                Hawaii14Unlocked = str[lastSeparatorIndex + 1] == '1';
                Hawaii15Unlocked = str[lastSeparatorIndex + 2] == '1';
                lastSeparatorIndex += 2;
            }
            // The language runs up to the '*' that ToString appended.
            string languageString = string.Empty;
            for (int i = lastSeparatorIndex + 1; i < str.Length; i++)
            {
                if (str[i] == '*')
                {
                    lastSeparatorIndex = i;
                    break;
                }
                else
                    languageString += str[i];
            }
            Language = languageString;

            // Replaces the dictionary rather than merging, so only keys present in the record
            // remain.
            this.offerTriggers = new Dictionary<string, bool>();
            // Everything after '*' up to the check character is the offer trigger list, stored as
            // key^value pairs joined by '&'. The '*' separator relies on the language text never
            // containing '*'.
            string offerTrgs = str.Substring(lastSeparatorIndex + 1, str.Length - lastSeparatorIndex - 2);

            // This local array hides the field of the same name, which is why the field is reached
            // through this.
            string[] offerTriggers = offerTrgs.Split('&');
            foreach (var one in offerTriggers)
            {
                // Each pair is split on '^', and the value is true only if its trimmed text is
                // "1". A pair with no '^', or a repeated key, throws and ends as
                // ProfileFileCorrupted.
                this.offerTriggers.Add(one.Split('^')[0], one.Split('^')[1].Trim() == "1" ? true : false);
            }

            result = ProfileDataReadResult.NoError;
        }
        catch (Exception e)
        {
            // The result code is chosen by matching the message text of the exceptions thrown
            // above.
            if (e.Message == "str.Length < 6")
            {
                result = ProfileDataReadResult.ProfileFileIsTooShort;
            }
            else if (e.Message == "Corrupted save file")
            {
                result = ProfileDataReadResult.ProfileFileCorrupted;
            }
            else
            {
                // Any other failure leaves a partly read profile, which is no better.
                result = ProfileDataReadResult.ProfileFileCorrupted;
            }

            // Every failure, whatever its cause, sets the static corrupted flag and recreates the
            // file at filePath.
            HF_SaveController.thereIsCorruptedFile = true;
            HF_SaveDataContainer.RecreateFile(filePath);
        }
        return result;
    }
}
