/*
 * Shows, for each interior upgrade group, the variant that matches the player's saved level. Each
 * public HF_UpgradeObjects array holds one entry per level. On enable, UpdateUpgrade hides every
 * entry of a group and shows the one at the level HF_ProfileController reports. OnUpdateData
 * rebuilds InteriorPremium from the chairs under HF_ChairsManager. GetSumOfTimeMultiplers adds the
 * multiplier chosen by each of the three InteriorTime levels. One live instance is exposed through
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[AddComponentMenu("Happy Flight/Location/UpgradesController")]
public class HF_Upgrades : HF_Manager
{
    public static HF_Upgrades Instance { get; private set; }

    public HF_UpgradeObjects[] InteriorTime1 = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] InteriorTime2 = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] InteriorTime3 = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] InteriorPremium = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] DrinkPrice = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] FoodPrice = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] NumberOfItemOrDrink = new HF_UpgradeObjects[4];
    public HF_UpgradeObjects[] NumberOfItem = new HF_UpgradeObjects[4];

    public float[] TimeMultiplier1 = new float[4];
    public float[] TimeMultiplier2 = new float[4];
    public float[] TimeMultiplier3 = new float[4];
    public float[] PremiumMultiplier = new float[4];

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Clears Instance only if it still points here, so a newer instance assigned in its own Awake
    /// is not wiped.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void OnEnable()
    {
        UpdateUpgrade(InteriorTime1, HF_UpgradeGroup.InteriorTime1);
        UpdateUpgrade(InteriorTime2, HF_UpgradeGroup.InteriorTime2);
        UpdateUpgrade(InteriorTime3, HF_UpgradeGroup.InteriorTime3);
        UpdateUpgrade(InteriorPremium, HF_UpgradeGroup.InteriorPremium);
        UpdateUpgrade(DrinkPrice, HF_UpgradeGroup.DrinkPrice);
        UpdateUpgrade(FoodPrice, HF_UpgradeGroup.FoodPrice);
        UpdateUpgrade(NumberOfItemOrDrink, HF_UpgradeGroup.NumberOfItemOrDrink);
        UpdateUpgrade(NumberOfItem, HF_UpgradeGroup.NumberOfItem);
    }

    public override void OnUpdateData()
    {
        List<HF_UpgradeObjects> upgrades = new List<HF_UpgradeObjects>();

        // Entry i collects the i-th upgrade object of every chair in every row. For example,
        // InteriorPremium[2] ends up holding each chair's level-2 object, and the result replaces
        // the serialized array.
        for (int i = 0; i < 4; i++)
        {
            HF_UpgradeObjects upgrade = new HF_UpgradeObjects();
            upgrade.GameObjects = GetAllChairsUpgrades(i).ToArray();
            upgrades.Add(upgrade);
        }

        InteriorPremium = upgrades.ToArray();
    }


    private List<GameObject> GetAllChairsUpgrades(int index)
    {
        List<GameObject> upgrades = new List<GameObject>();
        foreach (var rowOfChairs in HF_ChairsManager.Instance.RowOfChairs)
        {
            foreach (var chair in rowOfChairs.Chairs)
            {
                upgrades.Add(chair.GetUpgrade(index));
            }
        }

        return upgrades;
    }

    /// <summary>
    /// Example: levels 0, 2 and 1 with multiplier arrays {1, 2, 3, 4} each give 1 + 3 + 2 = 6. An
    /// empty array adds nothing; otherwise the level must be a valid index.
    /// </summary>
    public float GetSumOfTimeMultiplers()
    {
        float sum = 0;
        if (this.TimeMultiplier1.Length > 0) sum += this.TimeMultiplier1[HF_ProfileController.Instance.GetUpgradeLevel(HF_UpgradeGroup.InteriorTime1)];
        if (this.TimeMultiplier2.Length > 0) sum += this.TimeMultiplier2[HF_ProfileController.Instance.GetUpgradeLevel(HF_UpgradeGroup.InteriorTime2)];
        if (this.TimeMultiplier3.Length > 0) sum += this.TimeMultiplier3[HF_ProfileController.Instance.GetUpgradeLevel(HF_UpgradeGroup.InteriorTime3)];
        return sum;
    }

    /// <summary>
    /// level must be a valid index into objs. Every entry is hidden first, so only the chosen one
    /// stays visible.
    /// </summary>
    private void UpdateUpgrade(HF_UpgradeObjects[] objs, HF_UpgradeGroup group)
    {
        int level = HF_ProfileController.Instance.GetUpgradeLevel(group);
        foreach (var obj in objs)
        {
            obj.Hide();
        }

        objs[level].Show();
    }

}
