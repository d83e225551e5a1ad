/*
 * Fills each chosen level's shared order slots with item IDs. For each level it first flags which
 * orders get a second dish, capping how many flagged orders may sit next to each other. It then
 * places parent items into free slots by priority and appends each additional item to slots that
 * already hold its parent. Last, it rewrites marker text in every slot. IsFilled carries the flags
 * from the flagging step to the placement step and to the wave helpers, so each level must run
 * through ProcessLevel from start to end.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Lvl
{
    /// <summary>
    /// Each level's Orders array is cleared and rewritten in place by ProcessLevel.
    /// </summary>
    public HF_Level SharedLevel;
    public List<Item> Items = new List<Item>();
}

[System.Serializable]
public class Item
{
    /// <summary>
    /// Read only for items that are not parents; their IDs are added to slots whose text contains
    /// this value.
    /// </summary>
    public string ParentId;
    public string Id;
    /// <summary>
    /// Number of copies to place. Each copy goes into a different slot, and copies with no slot
    /// left are dropped.
    /// </summary>
    public int Count;
    /// <summary>
    /// Items are sorted by this in ascending order, so lower values claim free slots first.
    /// </summary>
    public int Priority;
    public bool IsParent = true;
    /// <summary>
    /// Slots whose text contains this are skipped. Null or empty bans nothing.
    /// </summary>
    public string bannedItem;
}

public class Dota100 : MonoBehaviour
{
    public int startLevel = 1;
    public int finalLevel = 1;

    public string PathToLevels;
    /// <summary>
    /// Indexed by level number minus one, so level 1 is Levels[0].
    /// </summary>
    public Lvl[] Levels;
    public List<Item> ParsedItems = new List<Item>();

    /// <summary>
    /// Both counts are derived from the current level's order count and its parents' Count sum in
    /// ProcessLevel.
    /// </summary>
    private int with2DishNumber;
    private int with1DishNumber;
    private List<bool> firstRow = new List<bool>();
    /// <summary>
    /// One flag per order. A true flag means that order's second slot may receive a parent item.
    /// </summary>
    private List<bool> IsFilled = new List<bool>();

    /// <summary>
    /// Always equals the last processed level's order count, since with2DishNumber is computed as
    /// that count minus with1DishNumber.
    /// </summary>
    protected int dishesTotalNumber
    {
        get { return with1DishNumber + with2DishNumber; }
    }


    /// <summary>
    /// Processes the level numbers from startLevel to finalLevel inclusive, one after another.
    /// </summary>
    public void EditorStart()
    {
        for (int i = startLevel; i < finalLevel + 1; i++)
        {
            ProcessLevel(i);
        }
    }

    private void ProcessLevel(int lvlIndex)
    {
        if (HF_Debug.IsAllowed)
        {
            Debug.LogError("========================");
        }
        // Converts the level number to a zero-based index into Levels.
        lvlIndex--;

        var currLevel = Levels[lvlIndex];

        // Placement looks for slots equal to string.Empty, so every slot has to be cleared first.
        ResetLevelOrders(currLevel.SharedLevel);

        var numOfOrders = currLevel.SharedLevel.Orders.Length;

        IsFilled.Clear();
        for (var i = 0; i < numOfOrders; i++)
        {
            IsFilled.Add(false);
        }

        // Example: 10 orders whose parents' Counts sum to 14 give with1DishNumber = 20 - 14 = 6
        // and with2DishNumber = 10 - 6 = 4.
        with1DishNumber = (2 * numOfOrders - GetAllParentsCountSum(currLevel.Items));
        with2DishNumber = (numOfOrders - with1DishNumber);

        if (HF_Debug.IsAllowed)
        {
            Debug.Log("Level index = " + (lvlIndex + 1) + "; num of orders with 2 dishes = " +
                      with2DishNumber);
        }

        var howMuchWith2 = with2DishNumber +
                           (with1DishNumber / 2); //номер показывает количество заказов с двумя блюдами

        // With the example above, howMuchWith2 = 4 + 6 / 2 = 7 (integer division), so the
        // proportion is 0.7 and the run limit is 4.
        var proportion = (float) howMuchWith2 / numOfOrders;
        var limit = GetLimitInARow(proportion);

        var index = 0;
        // Flags random unflagged orders until howMuchWith2 are set. A flag is undone if it creates
        // a run of adjacent flags as long as the limit, so runs stay at limit minus one or
        // shorter.
        while (index < howMuchWith2)
        {
            var rnd = Random.Range(0, numOfOrders);
            if (!IsFilled[rnd])
            {
                IsFilled[rnd] = true;

                // Example: with the limit at 4 and flags [F,T,T,T,F], setting index 4 makes a run
                // of 4, so it is undone and another index is drawn.
                if (limit <= GetLengthOfTrueElements(rnd))
                {
                    IsFilled[rnd] = false;
                    continue;
                }
            }
            else
                continue;

            index++;
        }

        firstRow.Clear();
        for (var i = 0; i < IsFilled.Count; i++)
        {
            firstRow.Add(false);
        }

        //sort list of items by priority
        currLevel.Items.Sort((i1, i2) => i1.Priority.CompareTo(i2.Priority));

        // Parent items are handled in sorted order. List.Sort is not stable, so the order among
        // equal priorities is not fixed.
        for (var i = 0; i < currLevel.Items.Count; i++)
        {
            if (!currLevel.Items[i].IsParent) continue;

            var placeAt = new List<int>();
            var firstRowCheck = new List<bool>();

            if (HF_Debug.IsAllowed)
            {
                Debug.Log("TRYING TO WRITE parentItem: " + currLevel.Items[i].Id);
            }
            
            // Gathers the free slots again for each parent. An empty first slot is offered before
            // the second slot, so an order's second slot only becomes available to later parents
            // once its first slot is taken. Second slots are offered only in flagged orders.
            for (var j = 0; j < currLevel.SharedLevel.Orders.Length; j++)
            {
                if (currLevel.SharedLevel.Orders[j].Order1 == string.Empty)
                {
                    placeAt.Add(j);
                    firstRowCheck.Add(true);
                }
                else if (currLevel.SharedLevel.Orders[j].Order2 == string.Empty && IsFilled[j])
                {
                    placeAt.Add(j);
                    firstRowCheck.Add(false);
                }
            }

            if (HF_Debug.IsAllowed)
            {
                Debug.LogError("num of placeParent : " + placeAt.Count);
            }

            for (var j = 0; j < currLevel.Items[i].Count; j++)
            {
                int cycleBreaker = 0;
                cycleBreaker++;
                if (cycleBreaker > 500)
                {
                    if (HF_Debug.IsAllowed)
                    {
                        Debug.LogError(currLevel.Items[i].Id + " cant fukken find free space. Looks like something wrong at lvl " + (lvlIndex + 1));
                    }
                    continue;
                }

                // placeAt and firstRowCheck are parallel lists, so the same random index picks the
                // order and which of its two slots to fill.
                int rnd = Random.Range(0, placeAt.Count);

                if (firstRowCheck[rnd])
                    currLevel.SharedLevel.Orders[placeAt[rnd]].Order1 = currLevel.Items[i].Id;
                else
                    currLevel.SharedLevel.Orders[placeAt[rnd]].Order2 = currLevel.Items[i].Id;


                // Both entries are removed together so the lists stay aligned and the next copy of
                // this item goes into a different slot.
                firstRowCheck.RemoveAt(rnd);
                placeAt.RemoveAt(rnd);
            }
        }

        // Additional items run after every parent is placed, because they look for slots that
        // already contain their parent's ID.
        foreach (var v in currLevel.Items)
        {
            if (v.IsParent) continue;
            LocateAdditionalItem(v, v.ParentId, currLevel, v.bannedItem);
        }

        // The two-character marker "д+" is replaced before the single "д". This way the pair
        // becomes one ":" instead of ":+". "XXX" is then removed.
        foreach (var v in currLevel.SharedLevel.Orders)
        {
            v.Order1 = v.Order1.Replace("д+", ":");
            v.Order2 = v.Order2.Replace("д+", ":");
            v.Order1 = v.Order1.Replace("д", ":");
            v.Order2 = v.Order2.Replace("д", ":");
            v.Order1 = v.Order1.Replace("XXX", string.Empty);
            v.Order2 = v.Order2.Replace("XXX", string.Empty);
        }
    }

    /// <summary>
    /// Maps the share of flagged orders to the maximum run length plus one. Example: 0.5 gives 3,
    /// so runs of at most 2 flagged orders survive. Any share above 0.87 gives 100.
    /// </summary>
    private int GetLimitInARow(float proportion)
    {
        var limit = 100;

        if (proportion <= 0.25f)
        {
            limit = 1;
        }
        else if (proportion <= 0.45f)
        {
            limit = 2;
        }
        else if (proportion <= 0.6f)
        {
            limit = 3;
        }
        else if (proportion <= 0.7f)
        {
            limit = 4;
        }
        else if (proportion <= 0.8f)
        {
            limit = 6;
        }
        else if (proportion <= 0.87f)
        {
            limit = 10;
        }

        return limit;
    }

    /// <summary>
    /// Measures a run the same way as GetLengthOfTrueElements, but the run is of orders whose
    /// Order1 equals order, as found by GetIndexByWave2.
    /// </summary>
    private int GetLengthOfTrueElements2(int startIndex, Lvl currLevel, string order)
    {
        var left = GetIndexByWave2(startIndex, -1, currLevel, order);
        var right = GetIndexByWave2(startIndex, 1, currLevel, order);
        return (right - left - 1);
    }

    /// <summary>
    /// Sets both slots of every order to string.Empty, which is the value that the placement tests
    /// compare against.
    /// </summary>
    private void ResetLevelOrders(HF_Level lvl)
    {
        for (var i = 0; i < lvl.Orders.Length; i++)
        {
            lvl.Orders[i].Order1 = string.Empty;
            lvl.Orders[i].Order2 = string.Empty;
        }
    }

    /// <summary>
    /// The first index tested is startIndex + 2 * dir, because first moves once before the loop and
    /// once inside it. The walk also ends once first drops below 1 or passes IsFilled's last index.
    /// </summary>
    private int GetIndexByWave2(int startIndex, int dir, Lvl lvl, string order)
    {
        var first = startIndex + dir;
        do
        {
            first += dir;
        } while ((dir > 0 ? (first <= (IsFilled.Count - 1)) : (first >= 1)) &&
                 (lvl.SharedLevel.Orders[first].Order1 == order || lvl.SharedLevel.Orders[first].Order1 == order));

        return first;
    }

    /// <summary>
    /// Length of the flagged run containing startIndex. Example: flags [F,T,T,F] with start 1 give
    /// left 0 and right 3, so the length is 3 - 0 - 1 = 2.
    /// </summary>
    private int GetLengthOfTrueElements(int startIndex)
    {
        var left = GetIndexByWave(startIndex, -1);
        var right = GetIndexByWave(startIndex);
        return (right - left - 1);
    }

    /// <summary>
    /// Steps in dir while the next index is filled, stopping at the first empty index, -1 or
    /// Count.
    /// </summary>
    private int GetIndexByWave(int startIndex, int dir = 1)
    {
        var first = startIndex;
        // The range test comes before IsFilled[first], so && short-circuits and never reads index
        // -1 or Count.
        do
        {
            first += dir;
        } while ((dir > 0 ? (first <= (IsFilled.Count - 1)) : (first >= 0)) && IsFilled[first]);

        return first;
    }

    /// <summary>
    /// Sums Count over parent items only; this is the number of parent copies to be placed for the
    /// level.
    /// </summary>
    private int GetAllParentsCountSum(List<Item> items)
    {
        int count = 0;
        foreach (var v in items)
        {
            if (v.IsParent)
            {
                count += v.Count;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the Count of the first item whose Id equals parentTitle, or 0 when none matches.
    /// </summary>
    private int GetNumOfParentItemsWithID(string parentTitle, Lvl lvl)
    {
        for (int i = 0; i < lvl.Items.Count; i++)
        {
            if (lvl.Items[i].Id == parentTitle)
            {
                return lvl.Items[i].Count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Matching is by substring, so any slot whose text includes parentID qualifies, even after
    /// earlier "+" additions to that slot. Each qualifying order offers one slot and receives at
    /// most one copy of this item.
    /// </summary>
    private void LocateAdditionalItem(Item addItem, string parentID, Lvl lvl, string bannedItem)
    {
        if (HF_Debug.IsAllowed)
        {
            Debug.Log("TRYING TO WRITE addItem: " + addItem.Id);
        }
        var placeAt = new List<int>();
        var firstRow = new List<bool>();
        for (int j = 0; j < lvl.SharedLevel.Orders.Length; j++)
        {
            // When both slots match, only the first slot is offered. An empty banned item bans
            // nothing.
            if (lvl.SharedLevel.Orders[j].Order1.Contains(parentID) && (string.IsNullOrEmpty(bannedItem) || !lvl.SharedLevel.Orders[j].Order1.Contains(bannedItem)))
            {
                placeAt.Add(j);
                firstRow.Add(true);
            }
            else if (lvl.SharedLevel.Orders[j].Order2.Contains(parentID) && (string.IsNullOrEmpty(bannedItem) || !lvl.SharedLevel.Orders[j].Order2.Contains(bannedItem)))
            {
                placeAt.Add(j);
                firstRow.Add(false);
            }
        }

        if (HF_Debug.IsAllowed)
        {
            Debug.Log("placeAt Length: " + placeAt.Count + " parent ID = " + parentID);
            Debug.Log("addItem Count: " + addItem.Count + " item ID = " + addItem.Id);
        }

        // Once every qualifying slot has a copy, the remaining copies are skipped.
        for (int j = 0; j < addItem.Count; j++)
        {
            if (placeAt.Count == 0)
                continue;
            var rnd = Random.Range(0, placeAt.Count);
            if (firstRow[rnd])
            {
                lvl.SharedLevel.Orders[placeAt[rnd]].Order1 = lvl.SharedLevel.Orders[placeAt[rnd]].Order1 + "+" +
                                                              addItem.Id;
            }
            else
            {
                lvl.SharedLevel.Orders[placeAt[rnd]].Order2 = lvl.SharedLevel.Orders[placeAt[rnd]].Order2 + "+" +
                                                              addItem.Id;
            }

            firstRow.RemoveAt(rnd);
            placeAt.RemoveAt(rnd);
        }
    }
}
