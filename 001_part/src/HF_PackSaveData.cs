using System;
using System.Text;

/// <summary>
/// A pack's progress in a profile: its flags and its seven locations. The text form is a record of
/// HF_Profile's save, which ends each pack at an 'r', so it holds no 'r': flag digits, then the
/// locations, each after a '|'.
/// </summary>
public class HF_PackSaveData
{
    public const int LocationsCount = 7;

    public bool Unlocked;
    public bool Finished;
    public bool UnlockAnimation;
    public bool CompletedAnimation;
    public bool Complete;
    public bool Purchased;
    public bool FinalCutscenePlayed;
    public HF_LocationSaveData[] LocationSaveDatas = new HF_LocationSaveData[LocationsCount];

    public HF_PackSaveData()
    {
        for (int i = 0; i < LocationSaveDatas.Length; i++)
            LocationSaveDatas[i] = new HF_LocationSaveData();
    }

    /// <summary>
    /// Flags written as one '1' or '0' each.
    /// </summary>
    public static string FlagsToString(params bool[] flags)
    {
        char[] chars = new char[flags.Length];
        for (int i = 0; i < flags.Length; i++)
            chars[i] = flags[i] ? '1' : '0';
        return new string(chars);
    }

    /// <summary>
    /// The first count characters as flags; missing ones read as false.
    /// </summary>
    public static bool[] FlagsFromString(string str, int count)
    {
        bool[] flags = new bool[count];
        for (int i = 0; i < count && i < str.Length; i++)
            flags[i] = str[i] == '1';
        return flags;
    }

    public override string ToString()
    {
        StringBuilder str = new StringBuilder(FlagsToString(Unlocked, Finished, UnlockAnimation, CompletedAnimation, Complete, Purchased, FinalCutscenePlayed));
        foreach (HF_LocationSaveData location in LocationSaveDatas)
            str.Append('|').Append(location.ToString());
        return str.ToString();
    }

    /// <summary>
    /// Reads what ToString wrote; an empty or shorter record leaves the rest at its defaults.
    /// </summary>
    public void FromString(string str)
    {
        string[] parts = str.Split('|');
        bool[] flags = FlagsFromString(parts[0], 7);
        Unlocked = flags[0];
        Finished = flags[1];
        UnlockAnimation = flags[2];
        CompletedAnimation = flags[3];
        Complete = flags[4];
        Purchased = flags[5];
        FinalCutscenePlayed = flags[6];
        for (int i = 1; i < parts.Length && i <= LocationSaveDatas.Length; i++)
            LocationSaveDatas[i - 1].FromString(parts[i]);
    }
}

/// <summary>
/// A location's progress: its flags, the level of each upgrade group and its fifteen levels. Text
/// form: flag digits, the upgrade levels joined by ',', then each level after a '/'.
/// </summary>
public class HF_LocationSaveData
{
    public const int LevelsCount = 15;

    public bool Unlocked;
    public bool CutscenePlayed;
    public HF_LevelSaveData[] LevelSaveDatas = new HF_LevelSaveData[LevelsCount];
    private int[] upgradeLevels = new int[Enum.GetValues(typeof(HF_UpgradeGroup)).Length];

    public HF_LocationSaveData()
    {
        for (int i = 0; i < LevelSaveDatas.Length; i++)
            LevelSaveDatas[i] = new HF_LevelSaveData();
    }

    public int GetUpgradeLevel(HF_UpgradeGroup group)
    {
        return upgradeLevels[(int)group];
    }

    public void SetUpgradeLevel(HF_UpgradeGroup group, int level)
    {
        upgradeLevels[(int)group] = level;
    }

    public override string ToString()
    {
        StringBuilder str = new StringBuilder(HF_PackSaveData.FlagsToString(Unlocked, CutscenePlayed));
        str.Append(string.Join(",", upgradeLevels));
        foreach (HF_LevelSaveData level in LevelSaveDatas)
            str.Append('/').Append(level.ToString());
        return str.ToString();
    }

    public void FromString(string str)
    {
        string[] parts = str.Split('/');
        bool[] flags = HF_PackSaveData.FlagsFromString(parts[0], 2);
        Unlocked = flags[0];
        CutscenePlayed = flags[1];
        string[] levels = parts[0].Length > 2 ? parts[0].Substring(2).Split(',') : new string[0];
        for (int i = 0; i < levels.Length && i < upgradeLevels.Length; i++)
            upgradeLevels[i] = int.Parse(levels[i]);
        for (int i = 1; i < parts.Length && i <= LevelSaveDatas.Length; i++)
            LevelSaveDatas[i - 1].FromString(parts[i]);
    }
}

/// <summary>
/// A level's results. Text form: flag digits, then the score and the lost customers joined by ','.
/// </summary>
public class HF_LevelSaveData
{
    public bool Unlocked;
    public bool Relaxed;
    public bool StarTarget;
    public bool Target;
    public bool Tutorial;
    /// <summary>
    /// -1 until the level is first finished.
    /// </summary>
    public int Score = -1;
    public int LostCustomers = -1;

    public override string ToString()
    {
        return HF_PackSaveData.FlagsToString(Unlocked, Relaxed, StarTarget, Target, Tutorial) + Score + "," + LostCustomers;
    }

    public void FromString(string str)
    {
        bool[] flags = HF_PackSaveData.FlagsFromString(str, 5);
        Unlocked = flags[0];
        Relaxed = flags[1];
        StarTarget = flags[2];
        Target = flags[3];
        Tutorial = flags[4];
        if (str.Length <= 5)
            return;
        string[] numbers = str.Substring(5).Split(',');
        Score = int.Parse(numbers[0]);
        LostCustomers = int.Parse(numbers[1]);
    }
}
