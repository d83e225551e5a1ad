/*
 * Groups scene objects that are shown, hidden or refreshed together. Show and Hide do nothing for
 * an empty array, and RefreshItems skips destroyed entries and objects without an HF_Item.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_UpgradeObjects
{
    public GameObject[] GameObjects;

    public void Show()
    {
        if (GameObjects.Length > 0)
        {
            HF_Utils.SetActiveAll(GameObjects, true);
        }
    }

    public void Hide()
    {
        if (GameObjects.Length > 0)
        {
            HF_Utils.SetActiveAll(GameObjects, false);
        }
    }

    public void RefreshItems()
    {
        foreach (GameObject go in GameObjects)
        {
            if (go)
            {
                HF_Item item = go.GetComponent<HF_Item>();
                if (item)
                {
                    item.Refresh();
                }
            }
        }
    }
}
