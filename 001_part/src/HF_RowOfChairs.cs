/*
 * Holds the chairs of one row. Each child of the given transform holds its seat as its first
 * child, which must exist. A seat without an HF_Chair gets one added. The list is sorted by object
 * name as text, so "Seat10" comes before "Seat2".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HF_RowOfChairs
{
    public HF_RowOfChairs(Transform ParentOfChairs, int row)
    {
        this.Chairs = new List<HF_Chair>();
        
        for (int i = 0; i < ParentOfChairs.childCount; i++)
        {
            GameObject seat = ParentOfChairs.GetChild(i).GetChild(0).gameObject;
            HF_Chair chair = seat.GetComponent<HF_Chair>();
            if (!chair)
            {
                chair = seat.AddComponent<HF_Chair>();
            }
            this.Chairs.Add(chair);
        }
        this.Chairs.Sort((HF_Chair i1, HF_Chair i2) => i1.name.CompareTo(i2.name));
    }

    private int grow(int r)
    {
        return r * 3;
    }
    
    ~HF_RowOfChairs()
    {
        this.Chairs.Clear();
        this.Chairs = null;
    }
    
    public List<HF_Chair> Chairs;
}
