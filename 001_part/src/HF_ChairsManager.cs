/*
 * Keeps a scene-wide list of chair rows, built from the _chairsParent hierarchy and reachable
 * through Instance, which OnEnable sets and OnDestroy clears. Start builds the list only when it
 * is empty. Other code uses the manager to find a chair by its two-digit Id, to test whether an Id
 * lies in an odd row, and to mark chairs whose level place has no passenger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Happy Flight/Location/ChairsManager")]
public class HF_ChairsManager : HF_Manager
{
    public static HF_ChairsManager Instance { get; private set; }

    private void OnEnable()
    {
        HF_ChairsManager.Instance = this;
    }

    private void OnDestroy()
    {
        HF_ChairsManager.Instance = null;
    }

    private void Start()
    {
        if (this.RowOfChairs == null || this.RowOfChairs.Count <= 0)
        {
            this.OnUpdateData();
        }
    }

    /// <summary>
    /// Children of _chairsParent are found as sections numbered from 1, and their children as rows
    /// numbered from 1. The zero-based section index is passed to each row. Rows that are not found
    /// are skipped.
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
            Transform section = HF_Utils.GetSubstringedChild(this._chairsParent, (i + 1).ToString(), -1);
            for (int j = 0; j < section.childCount; j++)
            {
                Transform rowTransform = HF_Utils.GetSubstringedChild(section, (j + 1).ToString(), -1);
                if (!rowTransform)
                {
                    continue;
                }
                HF_RowOfChairs row = new HF_RowOfChairs(rowTransform, i);
                this.RowOfChairs.Add(row);
            }
        }
    }

    /// <summary>
    /// Collects the ChairId of every level place whose PassengerNumber is 0 or below, then sets
    /// OrderState to -1 on every chair with that Id. A duplicate Id just sets the same value again.
    /// </summary>
    public void BanEmptyChairs()
    {
        List<int> emptyChairIds = new List<int>();
        foreach (HF_PassengerPlace place in HF_LevelController.Instance.Level.Passengers)
        {
            if (place.PassengerNumber <= 0)
            {
                emptyChairIds.Add(place.ChairId);
            }
        }
        for (int i = 0; i < emptyChairIds.Count; i++)
        {
            foreach (HF_RowOfChairs row in this.RowOfChairs)
            {
                foreach (HF_Chair chair in row.Chairs)
                {
                    if (chair.Id == emptyChairIds[i])
                    {
                        chair.OrderState = -1f;
                    }
                }
            }
        }
        emptyChairIds.Clear();
        emptyChairIds = null;
    }

    /// <summary>
    /// The first digit of the Id is the row. 32 gives row 3, which is odd, so true; 42 gives false.
    /// A one-digit Id gives false. -5 also gives false, because "-" fails to parse and row stays 0.
    /// </summary>
    public bool IsOddRow(int id)
    {
        string digits = id.ToString();
        digits = digits.Trim();
        if (string.IsNullOrEmpty(digits) || digits.Length == 1)
        {
            return false;
        }
        int row = -1;
        int.TryParse(digits.Substring(0, 1), out row);
        return row > 0 && row % 2 != 0;
    }

    /// <summary>
    /// Needs at least two digits, with nonzero first and second digits. 30 returns null without
    /// searching, because its seat digit is 0. 32 is found by a linear scan comparing each chair's
    /// full Id.
    /// </summary>
    public HF_Chair GetChair(int id)
    {
        string digits = id.ToString();
        digits = digits.Trim();
        if (string.IsNullOrEmpty(digits) || digits.Length == 1)
        {
            return null;
        }
        int row = -1;
        int seat = -1;
        int.TryParse(digits.Substring(0, 1), out row);
        int.TryParse(digits.Substring(1, 1), out seat);
        if (row <= 0 || seat <= 0)
        {
            return null;
        }
        try
        {
            foreach (HF_RowOfChairs rowOfChairs in this.RowOfChairs)
            {
                foreach (HF_Chair chair in rowOfChairs.Chairs)
                {
                    if (chair.Id == id)
                    {
                        return chair;
                    }
                }
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        return null;
    }

    public Transform _chairsParent;

    public List<HF_RowOfChairs> RowOfChairs;
}
