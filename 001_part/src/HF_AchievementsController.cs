/*
 * Holds the scene's achievement assets and runs the same step over each of them. Awake publishes
 * this component through the static Instance, and OnDestroy clears it. Start hooks
 * LoadAchievements to the profile controller's ProfileChanged event, so a profile switch makes
 * every achievement reread its progress and achieved flag from the new current profile. OnDestroy
 * removes that handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class HF_AchievementsController : MonoBehaviour
{
    public enum AchievementIDs
    {
        FirstPassenger,
        FiftyPassengers,
        TenInAMinute,
        AllPassangersOnTheLevel,
        AllOnFive,
        FiveLevelsAllPassengers,
        XScoreInAMinute,
        XScore,
        OneGoldStar,
        AllGoldInAmerica,
        AllGoldInEurope,
        AllGoldInAsia,
        AllLevels,
        OneUpgrade,
        TwentyFiveUpgrades,
        AllUpgradesInLocation,
        AllUpgradesInAmerica,
        AllUpgradesInEurope,
        AllUpgradesInAsia,
        TwoBonusLocations,
        HundredTipScore,
        ThousandTipScore,
        ThousandScore,
        TenThousandScore,
        FiftyThousandScore,
        TwentyLevelsOneDay,
        TenPassengersWithKids,
        FiveHundredDrinks,
        FiftyParfumes,
        ThousandCatalogues,
        FiftyVipOrders,
        FiftyHeadpones,
        FiftyTablets,
        FiftyWatches,
        TwentyFiveAlarmOrders,
        HundredFiftySouvenirs,
        FiveHundredPremium,
        NoMissesOneLocation,
        FivePassengersTwentySeconds,
        AuthorsPage,
        TwoThousandTimesRefill
    }

    public enum VisualType
    {
        Badge,
        Medal,
        Diploma,
        SilverStatue,
        GoldStatue,
        Cup,
        Brooch
    }

    public HF_Achievement[] achievements;
    /// <summary>
    /// Achievements append themselves here when their Progress first reaches Goal; nothing in this
    /// class removes entries.
    /// </summary>
    public List<HF_Achievement> History = new List<HF_Achievement>();

    public static HF_AchievementsController Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;

        // Checks the Unity object's bool conversion, which is false once the profile controller is
        // destroyed, so teardown order cannot cause a null access.
        if (HF_ProfileController.Instance)
        {
            HF_ProfileController.Instance.ProfileChanged -= LoadAchievements;
        }       
    }

    void Start()
    {
        HF_ProfileController.Instance.ProfileChanged += LoadAchievements;
    }

    /// <summary>
    /// Only zeroes in-memory values: it neither saves to the profile nor raises AchievementChanged,
    /// so call SaveAchievements to persist.
    /// </summary>
    public void ResetAchievements()
    {
        foreach (HF_Achievement a in achievements)
        {
            a.Reset();
        }
    }

    public void SaveAchievements()
    {
        foreach (HF_Achievement a in achievements)
        {
            a.Save();
        }
    }

    /// <summary>
    /// Writes zero progress and false state into profile storage, passing index through; the
    /// in-memory achievements keep their values until reloaded.
    /// </summary>
    public void ClearAchievements(int index = -1)
    {
        foreach (HF_Achievement a in achievements)
        {
            a.Clear(index);
        }
    }

    public void LoadAchievements()
    {
        foreach (HF_Achievement a in achievements)
        {
            a.Load();
        }
    }
}
