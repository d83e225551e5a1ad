using UnityEngine;
using System;

/// <summary>
/// Data asset for one achievement. Progress and IsAchieved are mirrored in the current profile
/// under ID.
/// </summary>
[Serializable]
public class HF_Achievement : ScriptableObject
{
    //EVENTS
    //Achievement results
    public Action<bool> AchievementChanged;       // this action will called everytime, progress of achievement changed, or set to 0


    public HF_AchievementsController.AchievementIDs ID;     // Achievement group ID
    public string Description;				                // Achievement description for player
    public HF_AchievementsController.VisualType Visual;     // Visual type of achievement
    public bool IsAchieved;                                 // achieved, or not   
    private float progress;

    public float Goal;                // number of points to achieve this achievement
    public float TimeInSeconds;

    public float Progress             // present progress of the achievement | set to 0 if player didnt started achieving yet
    {
        get
        {
            return progress;
        }
        set
        {
            //Set progress job
            if ((value == progress) || (IsAchieved))
                return;

            progress = value;

            // Overshoot is clamped, e.g. Goal 50 and value 53 store 50. Setting IsAchieved first
            // means the pop-up and History entry happen once only.
            if (progress >= Goal)
            {
                progress = Goal;
                IsAchieved = true;

                HF_UIAchievementPopUp.Instance.Pop(this);
                HF_AchievementsController.Instance.History.Add(this);
            }

            if (AchievementChanged != null)
                AchievementChanged(true);

            // Runs after the achieved check, so the saved state already includes IsAchieved.
            ExternalAchievementReport();
            Save();
        }
    }

    public float Percent              // percent of achieving achievement
    {
        get
        {
            return Progress / Goal;
        }
    }

    /// <summary>
    /// Writes the fields directly, so there is no event and no save. The profile keeps its old
    /// values until Save is called.
    /// </summary>
    public void Reset()   // sets achievement to non achieved; progress to 0
    {
        progress = 0;
        IsAchieved = false;
    }

    public void Save()         // save achievement data in the current profile
    {
        HF_ProfileController.Instance.CurrentProfile.SetAchievementProgress(ID, Progress);
        HF_ProfileController.Instance.CurrentProfile.SetAchievementState(ID, IsAchieved);
    }

    /// <summary>
    /// Bypasses the Progress setter, so loading an achieved state never pops up or adds to History.
    /// The event fires even when there is no profile.
    /// </summary>
    public void Load()           // load achievement data from the current profile
    {
        if (HF_ProfileController.Instance.CurrentProfile != null)
        {
            progress = HF_ProfileController.Instance.CurrentProfile.GetAchievementProgress(ID);
            IsAchieved = HF_ProfileController.Instance.CurrentProfile.GetAchievementState(ID);
        }

        if (AchievementChanged != null)
            AchievementChanged(true);
    }

    /// <summary>
    /// Changes only profile data. The in-memory progress and state stay as they are until Load.
    /// </summary>
    public void Clear(int index = -1)
    {
        HF_ProfileController.Instance.CurrentProfile.SetAchievementProgress(ID, 0, index);
        HF_ProfileController.Instance.CurrentProfile.SetAchievementState(ID, false, index);
    }

    public void ExternalAchievementReport()
    {
    }
}
