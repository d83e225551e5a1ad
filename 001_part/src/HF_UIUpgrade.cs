/*
 * Drives one upgrade widget: it shows the stars, a content image and the price for the group's
 * current level, sells the next level through the buy button, and updates achievement progress
 * after each purchase. The level is stored in the profile controller and read and written through
 * CurrentLevel. The widget refreshes itself whenever the profile raises ProfileChanged. A static
 * list collects the groups of all live widgets so a purchase can check whether every group on
 * screen is complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_UIUpgrade : MonoBehaviour
{
    public HF_UpgradeGroup Group;
    /// <summary>
    /// Indexed by the level before buying, so index 0 holds the price of the first upgrade.
    /// </summary>
    public int[] Prices = new int[4];
    public GameObject[] StarImages;
    public GameObject[] ContentImages = new GameObject[4];
    public List<GameObject> ToHideOnFourUpgrade;

    [SerializeField] private HF_UILabel _priceLabel;
    [SerializeField] private tk2dButton _buyButton;
    private GameObject completed;
    private GameObject completedAnimation;

    /// <summary>
    /// Shared across instances: each widget adds its group in Awake and removes it in OnDestroy, so
    /// the list holds the groups of the widgets currently alive, duplicates included.
    /// </summary>
    public static List<HF_UpgradeGroup> CurrentUpgradeGroups = new List<HF_UpgradeGroup>();
    private void AchievementsCheck()
    { 
        foreach (HF_Achievement item in HF_AchievementsController.Instance.achievements)
        {
            if(item.ID == HF_AchievementsController.AchievementIDs.OneUpgrade ||
                item.ID == HF_AchievementsController.AchievementIDs.TwentyFiveUpgrades)
            {
                item.Progress++;
            }
        }

        bool success1 = true;
        foreach (HF_UpgradeGroup group in CurrentUpgradeGroups)
        {
            // Level 3 is the highest level, reached after three purchases.
            if (HF_ProfileController.Instance.GetUpgradeLevel(group) != 3)
            {
                success1 = false;
                break;
            }
        }
        if (success1)
        {
            foreach (HF_Achievement item in HF_AchievementsController.Instance.achievements)
            {
                if (item.ID == HF_AchievementsController.AchievementIDs.AllUpgradesInLocation)
                {
                    item.Progress = 1;
                }
            }
            bool success2 = true;
            int pack = HF_UIMapController.Instance.CurrentPack;
            var packName = HF_UIMapController.Instance.packs[pack].name;
            foreach (HF_UILocation loc in HF_UIMapController.Instance.packs[pack].locations)
            {
                foreach (HF_UpgradeGroup group in CurrentUpgradeGroups)
                {
                    // The break leaves only the inner loop; success2 is already false by then and
                    // stays false through the remaining locations.
                    if (HF_ProfileController.Instance.GetUpgradeLevel(group, pack, loc.number) != 3)
                    {
                        success2 = false;
                        break;
                    }
                }
            }
            if(success2)
            {
                // FirstPassenger is only a placeholder default: a pack that matches none of the
                // regions has no such achievement.
                var ach = HF_AchievementsController.AchievementIDs.FirstPassenger;
                if (packName.Contains("America"))
                {
                    ach = HF_AchievementsController.AchievementIDs.AllUpgradesInAmerica;
                }
                else if (packName.Contains("Europe"))
                {
                    ach = HF_AchievementsController.AchievementIDs.AllUpgradesInEurope;
                }
                else if (packName.Contains("Asia"))
                {
                    ach = HF_AchievementsController.AchievementIDs.AllUpgradesInAsia;
                }
                else
                {
                    return;
                }
                foreach (HF_Achievement item in HF_AchievementsController.Instance.achievements)
                {
                    if (item.ID == ach)
                    {
                        item.Progress = 1;
                    }
                }
            }
        }
    }

    public int CurrentLevel
    {
        // The value is not cached: every read asks the profile controller, so it follows profile
        // switches.
        get { return HF_ProfileController.Instance.GetUpgradeLevel(Group); }
        set { HF_ProfileController.Instance.SetUpgradeLevel(Group, value); }
    }

    private void Awake()
    {
        HF_ProfileController.Instance.ProfileChanged += OnProfileChange;

        _buyButton.ButtonPressedEvent += OnBuy;

        // The list is rebuilt from scratch, replacing any list set in the inspector, and holds
        // only the CoinPrice object under BackUpgrade.
        ToHideOnFourUpgrade = new List<GameObject>();
        ToHideOnFourUpgrade.Add(transform.FindChild("BackUpgrade").FindChild("CoinPrice").gameObject);
        transform.FindChild("ToolTip").gameObject.SetActive(true);
        completed = transform.FindChild("Completed").gameObject;
        CurrentUpgradeGroups.Add(Group);
        var box = GetComponent<BoxCollider>();
        if (box != null)
        {
            // Makes the collider one unit taller while keeping its width and depth.
            box.size = new Vector3(box.size.x, box.size.y + 1, box.size.z);
        }
        OnUpdate();
    }

    private void OnDestroy()
    {
        CurrentUpgradeGroups.Remove(Group);
        if (HF_ProfileController.Instance) HF_ProfileController.Instance.ProfileChanged -= OnProfileChange;
        if (_buyButton) _buyButton.ButtonPressedEvent -= OnBuy;
    }

    private void OnEnable()
    {
        if (CurrentLevel <= 2)
        {
            // The completion effect is prepared only while a purchase can still reach level 3, and
            // it is left inactive until OnUnlockConfirm shows it. Each such enable spawns a new
            // effect, and the field keeps the latest one.
            completedAnimation = HF_Particles.Spawn("UpgradeCompletedParticle", transform);
            completedAnimation.SetActive(true);
            completedAnimation.SetActive(false);
        }
        OnUpdate();
    }

    private void OnProfileChange()
    {
        OnUpdate();
    }

    public void OnUpdate()
    {
        // Unity's overloaded equality reports a destroyed component as null, so a ProfileChanged
        // event that arrives after destruction does nothing.
        if (this == null)
        {
            return;
        }
        HF_Utils.SetActiveAll(StarImages, false);

        // Level n lights the first n stars; for example, level 2 shows stars 0 and 1.
        if (CurrentLevel > 0)
        {
            StarImages[0].SetActive(true);
        }
        if (CurrentLevel > 1)
        {
            StarImages[1].SetActive(true);
        }
        if (CurrentLevel > 2)
        {
            StarImages[2].SetActive(true);
        }

        if (_buyButton) _buyButton.gameObject.SetActive(true);

        if(ContentImages != null)
        {
            // The index is the level, so ContentImages needs an entry for each level from 0 to 3.
            HF_Utils.SetActiveAllExcept(ContentImages, false, ContentImages[CurrentLevel]);
        }

        // At level 3 the price, the buy button and the coin price are hidden and the completed
        // marker is shown; below level 3 the price of the next level is shown.
        if (CurrentLevel > 2)
        {
            _priceLabel.transform.parent.gameObject.SetActive(false);
            if (_buyButton) _buyButton.gameObject.SetActive(false);
            HF_Utils.SetActiveAll(ToHideOnFourUpgrade.ToArray(), false);
            completed.SetActive(true);
        }
        else if(_priceLabel != null)
        {
            _priceLabel.transform.parent.gameObject.SetActive(true);
            _priceLabel.Set(Prices[CurrentLevel]);
            HF_Utils.SetActiveAll(ToHideOnFourUpgrade.ToArray(), true);
            completed.SetActive(false);
        }
    }

    public void OnHover(tk2dButton source)
    {
    }
    
    public void OnBuy(tk2dButton source)
    {
        if(HF_ProfileController.Instance.CanBuy(Prices[CurrentLevel]))
        {
            if(source != null)
            {
                HF_Particles.Spawn("UpgradeParticle", source.transform);
            }
            // CurrentLevel still holds the level before the purchase here, so this is the star the
            // purchase lights.
            HF_Particles.Spawn("UpgradeStarParticle", StarImages[CurrentLevel].transform);
            HF_AudioController.Play("buy");
            HF_ProfileController.Instance.Bought(Prices[CurrentLevel]);
            OnUnlockConfirm(true);
        }
        else
        {
            // When the balance is too low, HF_BlockAll is activated for 0.6 and the low-balance
            // popup is shown, and the level stays unchanged.
            HF_BlockAll.Instance.Activate(0.6f);
            HF_UIController.Instance.ShowInfoPopUp(HF_LocalizationController.Instance.LowBalance, HF_UIScreenState.InfoPopUp);
        }
    }

    private void OnUnlockConfirm(bool success)
    {
        if (success)
        {
            // Writes the new level to the profile before the refresh reads it back.
            CurrentLevel++;
            OnUpdate();
            if (CurrentLevel > 2)
            {
                // On reaching level 3, the static completed marker gives way to the effect
                // prepared in OnEnable.
                completed.SetActive(false);
                completedAnimation.SetActive(true);
            }
            AchievementsCheck();
            if (HF_TutorialInUpgradesPopUp.Instance)
            {
                // A purchase closes the upgrades tutorial popup and sets IsCanBuyFirstUpgrade on
                // the current profile.
                DestroyImmediate(HF_TutorialInUpgradesPopUp.Instance.gameObject);
                HF_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade = true;
            }
        }
    }
}
