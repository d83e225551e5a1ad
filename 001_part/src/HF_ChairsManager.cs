using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Happy Flight/Location/ChairsManager")]
public class HF_ChairsManager : HF_Manager
{
    public static HF_ChairsManager Instance { get; private set; }

    /// <summary>
    /// Last enabled instance wins the static slot.
    /// </summary>
    private void OnEnable()
    {
        HF_ChairsManager.Instance = this;
    }

    private void OnDestroy()
    {
        HF_ChairsManager.Instance = null;
    }

    /// <summary>
    /// Rebuilds rows only when none are serialized, so rows set up in the editor are kept.
    /// </summary>
    private void Start()
    {
        if (this.RowOfChairs == null || this.RowOfChairs.Count <= 0)
        {
            this.OnUpdateData();
        }
    }

    /// <summary>
    /// Walks parent children named by 1-based index (sections 1..n, rows 1..m) and builds one row
    /// object per row found. A missing section is not checked and would throw; a missing row is
    /// skipped.
    /// </summary>
    public override void OnUpdateData()
    {
        if (!this._chairsParent)
        {
            return;
        }
        if (this.RowOfChairs != null)
        {
            this.RowOfChairs.Clear();
        }
        this.RowOfChairs = null;
        this.RowOfChairs = new List<HF_RowOfChairs>();
        for (int i = 0; i < this._chairsParent.childCount; i++)
        {
            Transform substringedChild = HF_Utils.GetSubstringedChild(this._chairsParent, (i + 1).ToString(), -1);
            for (int j = 0; j < substringedChild.childCount; j++)
            {
                Transform substringedChild2 = HF_Utils.GetSubstringedChild(substringedChild, (j + 1).ToString(), -1);
                if (!substringedChild2)
                {
                    continue;
                }
                HF_RowOfChairs item = new HF_RowOfChairs(substringedChild2, i);
                this.RowOfChairs.Add(item);
            }
        }
    }

    /// <summary>
    /// Marks seats that the level leaves without a passenger (number 0 or below) with OrderState
    /// -1.
    /// </summary>
    public void BanEmptyChairs()
    {
        List<int> list = new List<int>();
        foreach (HF_PassengerPlace current in HF_LevelController.Instance.Level.Passengers)
        {
            if (current.PassengerNumber <= 0)
            {
                list.Add(current.ChairId);
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            foreach (HF_RowOfChairs current2 in this.RowOfChairs)
            {
                foreach (HF_Chair current3 in current2.Chairs)
                {
                    if (current3.Id == list[i])
                    {
                        current3.OrderState = -1f;
                    }
                }
            }
        }
        list.Clear();
        list = null;
    }

    /// <summary>
    /// True when the first digit of a two-or-more-digit Id is odd, e.g. 31 gives true and 24 gives
    /// false; single-digit Ids give false.
    /// </summary>
    public bool IsOddRow(int id)
    {
        string text = id.ToString();
        text = text.Trim();
        if (string.IsNullOrEmpty(text) || text.Length == 1)
        {
            return false;
        }
        int num = -1;
        int.TryParse(text.Substring(0, 1), out num);
        return num > 0 && num % 2 != 0;
    }

    /// <summary>
    /// Returns null for single-digit Ids or for Ids whose first or second digit is 0, e.g. 30;
    /// otherwise does a linear search over all rows.
    /// </summary>
    public HF_Chair GetChair(int id)
    {
        string text = id.ToString();
        text = text.Trim();
        if (string.IsNullOrEmpty(text) || text.Length == 1)
        {
            return null;
        }
        int num = -1;
        int num2 = -1;
        int.TryParse(text.Substring(0, 1), out num);
        int.TryParse(text.Substring(1, 1), out num2);
        if (num <= 0 || num2 <= 0)
        {
            return null;
        }
        HF_Chair result = null;
        try
        {
            foreach (HF_RowOfChairs current in this.RowOfChairs)
            {
                foreach (HF_Chair current2 in current.Chairs)
                {
                    if (current2.Id == id)
                    {
                        result = current2;
                        return result;
                    }
                }
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        return result;
    }

    public Transform _chairsParent;

    public List<HF_RowOfChairs> RowOfChairs;
}
