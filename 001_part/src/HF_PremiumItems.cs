using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Happy Flight/Level/PremiumItems")]
public class HF_PremiumItems : MonoBehaviour
{
    public static HF_PremiumItems Instance;

    public List<string> ColognesIDList = new List<string>();
    public List<string> WatchesIDList = new List<string>();

    public int UpperLimit = 90;
    public int LowerLimit = 150;
    public int ProbabilityOf = 60;
    public int IntervalBetweenOrders = 0;

    /// <summary>
    /// Drop booklots only before BookletGivingPercent % of level. For example 50 means booklets will be given until level in progress < 50%
    /// </summary>
    public int BookletGivingPercent = 50;

    /// <summary>
    /// Duration of booklet orders
    /// </summary>
    public int Duration = 200;

    [HideInInspector]
    public bool AlreadyAddedBonusOrder = false;
    [HideInInspector]
    public int BookletsCounter = 0;
    [HideInInspector]
    public int BookletsOrdersDone = 0;
    [HideInInspector]
    public int BookletsOrdersLost = 0;
    private bool _premiumShelled = false;
    List<int> hasBooklet = new List<int>();
    private int _currentPremium = 0;
    private List<string> premiumIdsOnLevel;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
        CancelInvoke();
    }

    public void Reset()
    {
        if (hasBooklet != null)
        {
            hasBooklet.Clear();
        }
        hasBooklet = new List<int>();
        _premiumShelled = false;
        BookletsCounter = 0;
        BookletsOrdersDone = 0;
        BookletsOrdersLost = 0;
        _currentPremium = 0;
        AlreadyAddedBonusOrder = false;
        if (premiumIdsOnLevel != null)
        {
            premiumIdsOnLevel.Clear();
        }
        CancelInvoke();
    }

    void Start()
    {
    }

    public void StartGeneration()
    {
        // If booklet is off for this mode - skip.
        if (HF_LevelController.Instance.Level.CologneOrdersNumber == -1)
        {
            Reset();
            return;
        }

        // Converts Duration in place, so calling StartGeneration twice without restoring it would
        // convert an already converted value.
        Duration = (int)(HF_Utils.dcsec(Duration));

        Invoke("GenerateNext", GetNextBookletTime());
    }

    /// <summary>
    /// Retry path: every failure to place an order schedules another attempt after a fresh random
    /// delay, so generation keeps running.
    /// </summary>
    private void OnFailAction()
    {
        Invoke("GenerateNext", GetNextBookletTime());
    }

    /// <summary>
    /// Booklets currently counted as active: all spawned minus those lost. The premium phase starts
    /// only when this is zero.
    /// </summary>
    private int GetBookletsCount()
    {
        return BookletsCounter - BookletsOrdersLost;
    }

    void GenerateNext()
    {
        GenerateBookletOrPremium();
    }

    /// <summary>
    /// Generates the next premium item or booklet.
    /// </summary>
    /// <param name="forcePremium"> bool that defines if to generate just premium item</param>
    public void GenerateBookletOrPremium(bool forcePremium = false)
    {
        // Random bool for determine the chair part
        bool probabilityOf = Random.Range(0, 100) < ProbabilityOf;

        HF_Chair[] chairsFreeAll = GetChairsWithNoOrders();

        // If there are no free chairs
        if (chairsFreeAll.Length <= 0)
        {
            OnFailAction();
            return;
        }

        // presenting available chairs on the chosen part seat
        HF_Chair[] chairsFree = GetFreeChairsInCabinPart(chairsFreeAll, probabilityOf);
        // selected part of the plane has no free chairs, try the other part
        if (chairsFree.Length <= 0)
        {
            chairsFree = GetFreeChairsInCabinPart(chairsFreeAll, !probabilityOf);
            if (chairsFree.Length <= 0)
            {
                OnFailAction();
                return;
            }
        }

        // choose a random free chair
        int randomFreeChair = Random.Range(0, chairsFree.Length);

        // The premium phase opens once, after BookletGivingPercent of the level has passed, the
        // target is reached, no booklets are outstanding and both ID lists are non-empty.
        bool canDrop =
            HF_UILevelTimer.Instance.GetTimeDoneInPercents() >= BookletGivingPercent*0.01f &&
            HF_LevelController.Instance.IsTargetReached() &&
            GetBookletsCount() == 0 &&
            !_premiumShelled &&
            ColognesIDList.Count > 0 &&
            WatchesIDList.Count > 0 &&
            BookletsCounter >= 0;

        if (canDrop)
        {
            // Set before the empty check below, so even when no premium IDs come back the phase
            // never opens again, and no further GenerateNext is scheduled from this branch.
            _premiumShelled = true;

            // Seconds left until the last scripted order, stretched by upgrade time multipliers,
            // minus a 6 second reserve.
            float timeOfLast = HF_Utils.dcsec(HF_LevelController.Instance.Level.Orders[HF_LevelController.Instance.Level.Orders.Length - 1].Time) * HF_Upgrades.Instance.GetSumOfTimeMultiplers() - HF_UILevelTimer.Instance.GetCurrentTime() - 6f; // reserve for safety

            premiumIdsOnLevel = GetPremiumIds();

            if (premiumIdsOnLevel.Count == 0)
            {
                return;
            }

            // if there is only one ordered premium item spawn it in 5 seconds
            if (premiumIdsOnLevel.Count == 1)
            {
                Invoke("SpawnPremium", 5f);
                return;
            }

            // if there is more than one premium item we want to spawn it separately in level, we achieve it by dividing remaining level time by number of premium items
            float betweenInterval = timeOfLast / (premiumIdsOnLevel.Count - 1);
            if (betweenInterval < 5f)
            {
                betweenInterval = 5f;
            }
            float t = HF_UILevelTimer.Instance.GetCurrentTime() + 5; // 5 sec from now
            // The number of invokes depends on time left, not on the item count; surplus calls
            // stop once _currentPremium passes the list end.
            while (t < HF_UILevelTimer.Instance.GetTotalTime() - 14)
            {
                float invokeTime = t - HF_UILevelTimer.Instance.GetCurrentTime();
                Invoke("SpawnPremium", invokeTime);
                t += betweenInterval;
            }
        }
        else
        {
            // if booklet drop chance is failed drop nothing
            if (!canDrop)
            {
                if (!forcePremium)
                {
                    // Booklets are only offered while progress is at or below
                    // BookletGivingPercent; past that point the tick does nothing but reschedule.
                    if (HF_UILevelTimer.Instance.GetTimeDoneInPercents() <=
                        BookletGivingPercent*0.01f)
                        // Check level progress while generating booklets
                    {
                        if (HF_OrdersController.Instance.SpawnOrder(chairsFree[randomFreeChair].Id, Duration, "booklet"))
                        {
                            // successfully spawned order
                            hasBooklet.Add(chairsFree[randomFreeChair].Id);
                            BookletsCounter++;
                        }
                    }
                }
            }


            // Rescheduled on every non-premium tick, whether or not a booklet was placed.
            Invoke("GenerateNext", GetNextBookletTime());
        }
    }

    /// <summary>
    /// Places the next premium item on a free chair that received a booklet earlier; if there is no
    /// such chair, this invoke is skipped without retry.
    /// </summary>
    private void SpawnPremium()
    {
        // Random bool for determine the chair part
        bool probabilityOf = Random.Range(0, 100) < ProbabilityOf;

        HF_Chair[] chairsFreeAll = GetChairsWithNoOrders();

        // If there are no free chairs
        if (chairsFreeAll.Length <= 0)
        {
            OnFailAction();
            return;
        }

        // presenting available chairs on the chosen part seat
        HF_Chair[] chairsFree = GetFreeChairsInCabinPart(chairsFreeAll, probabilityOf);
        // selected part of the plane has no free chairs, try the other part
        if (chairsFree.Length <= 0)
        {
            chairsFree = GetFreeChairsInCabinPart(chairsFreeAll, !probabilityOf);
            if (chairsFree.Length <= 0)
            {
                OnFailAction();
                return;
            }
        }

        // converting array of chairs to list of ids
        List<int> chairsFreeId = new List<int>();
        foreach (HF_Chair chairFree in chairsFree)
        {
            chairsFreeId.Add(chairFree.Id);
        }

        // finding chairs that have booklets at the moment and are free to spawn a premium item
        List<int> bookletChairsToSpawn = hasBooklet.Intersect(chairsFreeId).ToList();

        // if there is no chairs with booklets don't spawn anything
        if (bookletChairsToSpawn.Count <= 0)
        {
            return;
        }

        // randomizing a chair with booklet
        int randomChairFree = bookletChairsToSpawn[Random.Range(0, bookletChairsToSpawn.Count)];

        // spawning a premium
        if (premiumIdsOnLevel != null && _currentPremium <= premiumIdsOnLevel.Count - 1)
        {
            // Premium orders are keyed by item id with a trailing ':'.
            if (HF_OrdersController.Instance.SpawnOrder(randomChairFree, Duration, premiumIdsOnLevel[_currentPremium] + ":"))
            {
                _currentPremium++;
            }
        }
    }

    /// <summary>
    /// Gets the premium ids.
    /// </summary>
    /// <returns> Array of premium tags</returns>
    private List<string> GetPremiumIds()
    {
        // Fraction of booklets completed, e.g. 3 of 4 done gives 0.75; it stays 0 when none were
        // given, to avoid dividing by zero.
        float takenPart = 0f;
        if (BookletsCounter > 0)
        {
            takenPart = (float)BookletsOrdersDone / BookletsCounter;
        }

        HF_Level level = HF_LevelController.Instance.Level;
        // The bonus is added after scaling for colognes but before scaling for watches, e.g. 4
        // colognes, 2 watches, bonus 1, part 0.5 gives 2+1 colognes and (int)(3*0.5)=1 watch.
        int coctailNumber = (int)(level.CologneOrdersNumber * takenPart) + GetUpgradesChance();
        int watchNumber = (int)((level.WatchesOrdersNumber + GetUpgradesChance()) * takenPart);

        List<string> premiumsArray = new List<string>();

        for (int i = 0; i < coctailNumber; i++)
        {
            premiumsArray.Add(ColognesIDList[Random.Range(0, ColognesIDList.Count)]);
        }
        for (int i = 0; i < watchNumber; i++)
        {
            premiumsArray.Add(WatchesIDList[Random.Range(0, WatchesIDList.Count)]);
        }

        // Shuffle

        List<int> randVals = new List<int>();
        for (int i = 0; i < premiumsArray.Count; i++)
        {
            randVals.Add(Random.Range(0, 100));
        }
        int temp = 0;
        string stemp;
        for (int i = 0; i < randVals.Count; i++)
        {
            for (int j = 0; j < randVals.Count - 1; j++)
            {
                if (randVals[j] > randVals[j + 1])
                {
                    temp = randVals[j + 1];
                    randVals[j + 1] = randVals[j];
                    randVals[j] = temp;
                    stemp = premiumsArray[j + 1];
                    premiumsArray[j + 1] = premiumsArray[j];
                    premiumsArray[j] = stemp;
                }
            }
        }

        return premiumsArray;
    }

    /// <summary>
    /// Gets the upgrades chance.
    /// </summary>
    /// <returns> The upgrades chance.</returns>
    private int GetUpgradesChance()
    {
        if (AlreadyAddedBonusOrder)
        {
            return 0;
        }
        if (Random.Range(0f, 1f) <= HF_Upgrades.Instance.PremiumMultiplier[HF_ProfileController.Instance.GetUpgradeLevel(HF_UpgradeGroup.InteriorPremium)])
        {
            AlreadyAddedBonusOrder = true;
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Gets the chairs with no orders.
    /// </summary>
    /// <returns>The chairs with no orders.</returns>
    public HF_Chair[] GetChairsWithNoOrders()
    {
        // A chair qualifies only if its next scripted order is further away than one booklet
        // duration (with upgrades) plus the interval, so the booklet can finish first.
        float duration = Duration * HF_Upgrades.Instance.GetSumOfTimeMultiplers() + HF_Utils.dcsec(IntervalBetweenOrders);
        var rowsOfChairs = HF_ChairsManager.Instance.RowOfChairs;

        List<HF_Chair> chairsNoOrdersList = new List<HF_Chair>();
        foreach (HF_RowOfChairs rowOfChairs in rowsOfChairs)
        {
            var chairsArray = rowOfChairs.Chairs;
            foreach (HF_Chair chair in chairsArray)
            {
                // OrderState of -1 or below excludes the chair.
                if (chair.OrderState > -1f && GetTimeToNextOrder(chair.Id) > duration)
                {
                    chairsNoOrdersList.Add(chair);
                }
            }
        }

        return chairsNoOrdersList.ToArray();
    }

    /// <summary>
    /// Gets the free chairs.
    /// </summary>
    /// <param name="chairs">Array of chairs</param>
    /// <param name="closest">Begin iterating closer or from the tail</param>
    /// <returns>Returns list of free chairs in chosen part of plane</returns>
    public HF_Chair[] GetFreeChairsInCabinPart(HF_Chair[] chairs, bool closest)
    {
        List<HF_Chair> chairsFree = new List<HF_Chair>();
        foreach (HF_Chair chair in chairs)
        {
            // Row index is the first decimal digit of the chair id, e.g. id 31 gives row 3; this
            // assumes ids begin with their row number.
            int rowOfChairIndex = int.Parse(chair.Id.ToString().Substring(0, 1));
            if (closest && rowOfChairIndex < 3)
            {
                chairsFree.Add(chair);
            }
            else if (!closest && rowOfChairIndex > 2)
            {
                chairsFree.Add(chair);
            }
        }
        return chairsFree.ToArray();
    }

    /// <summary>
    /// Gets the time to next order in seconds by chair id and current time.
    /// </summary>
    /// <returns>The time to next order in seconds by chair id and current time.</returns>
    /// <param name="chairId">Chair identifier.</param>
    private float GetTimeToNextOrder(int chairId)
    {
        for (int i = 0; i < HF_LevelController.Instance.Level.Orders.Length; i++)
        {
            if (HF_LevelController.Instance.Level.Orders[i].ChairId == chairId && HF_Utils.dcsec(HF_LevelController.Instance.Level.Orders[i].Time) > HF_UILevelTimer.Instance.GetCurrentTime())
            {
                return HF_Utils.dcsec(HF_LevelController.Instance.Level.Orders[i].Time) - HF_UILevelTimer.Instance.GetCurrentTime();
            }
        }
        // Sentinel far beyond any level length, meaning no upcoming order for this chair.
        return 100500f;
    }

    private float GetNextBookletTime()
    {
        // Despite the names, UpperLimit (90) is the lower bound and LowerLimit (150) the upper
        // bound of the random delay.
        return Random.Range(HF_Utils.dcsec(UpperLimit), HF_Utils.dcsec(LowerLimit));
    }

    // Загрузка цен премиум-предметов с объектов
    public int GetPremiumPriceById(string id)
    {
        for (int i = 0; i < HF_InteractableManager.Instance.Spawners.Count; ++i)
        {
            HF_Spawner spawner = HF_InteractableManager.Instance.Spawners[i];
            if (spawner.IsInSafe)
            {
                HF_Combined bonus = spawner.PrefabToSpawn.GetComponent<HF_Combined>();
                if (bonus != null && bonus.Id == id)
                {
                    return bonus.Price;
                }
            }
        }
        return 0;
    }
}
