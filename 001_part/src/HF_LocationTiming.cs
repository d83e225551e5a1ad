/*
 * Holds one location's timing values. SharedPT and SharedTT return PT and TT, multiplied by
 * RelaxTimeMultiplier in relax mode: PT 20 with the default 1.5 gives 30. TimeMultiplier reads the
 * sum of the upgrade time multipliers from HF_Upgrades on every access. Instance is set in Awake
 * and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class HF_LocationTiming : MonoBehaviour
{
    public static HF_LocationTiming Instance { get; private set; }

    private void Awake()
    {
        HF_LocationTiming.Instance = this;
    }

    private void OnDestroy()
    {
        HF_LocationTiming.Instance = null;
    }

    public float SharedPT
    {
        get
        {
            return (!HF_GameController.Instance.IsRelaxMode) ? this.PT : (this.PT * this.RelaxTimeMultiplier);
        }
    }

    public float SharedTT
    {
        get
        {
            return (!HF_GameController.Instance.IsRelaxMode) ? this.TT : (this.TT * this.RelaxTimeMultiplier);
        }
    }
    
    public float TimeMultiplier
    {
        get
        {
            return HF_Upgrades.Instance.GetSumOfTimeMultiplers();
        }
    }

    public void MarkCollections()
    {
    }

    private static void HierarchyItemCB(int instanceID, Rect selectionRect)
    {
    }

    public float AlarmMultiplier = 7f;

    public float RelaxTimeMultiplier = 1.5f;

    public float BonusTimeMultiplier = 1f;

    public float PT;

    public float TT;

    public float UniqueOrderTiming;

    [SerializeField]
    private string[] locationAtlases;

    private static List<int> objsWithIcons = new List<int>();

    private static Texture2D texture;
}
