/*
 * Tracks the order flow of a level and feeds achievement progress from it. StartGame schedules
 * each scenario order with Invoke, and SpawnOrder turns an order into a cloud prefab attached to a
 * chair. UpdateActiveOrders counts open orders so the level can end through OrdersDone and
 * OutOfOrders; OutOfTime ends it when the level time runs out. Served passengers open time windows
 * in two lists that Update closes every frame to score the timed achievements, and
 * ResetTimeAchievements flushes those windows when a level finishes or the profile changes.
 * OnEnable must run before StartGame because it caches the level that StartGame and scenario
 * spawns read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HappyFunTools;

public class HF_OrdersController : MonoBehaviour
{
    /// <summary>
    /// Open time windows for the TenInAMinute achievement, each counting passengers served since it
    /// opened; timedOrders2 holds the same windows for FivePassengersTwentySeconds so each
    /// achievement can close its own windows independently.
    /// </summary>
    private List<TimedOrders> timedOrders = new List<TimedOrders>();
    private List<TimedOrders> timedOrders2 = new List<TimedOrders>();
    /// <summary>
    /// One time window: time is the Time.time it opened, and served counts passengers served from
    /// then, starting at 1 for the passenger that opened it.
    /// </summary>
    private class TimedOrders
    {
        public float time;
        public int served = 1;
        public TimedOrders()
        {
            time = Time.time;
        }
    }

    /// <summary>
    /// True once AchievementsCheck finds both timed achievements already achieved; while it is
    /// true, Update does no window work.
    /// </summary>
    private bool achieved = false;

    public System.Action OnLevelFinished;
    /// <summary>
    /// Set by OrdersDone and cleared in OnEnable; LevelFinished reads it to call TimeFinished only
    /// when the level did not end by finishing all orders.
    /// </summary>
    private bool allOrders = false;
    private static int spawnedOrders = 0;
    #region Property.
    /// <summary>
    /// Gets the HF_OrdersController instance.
    /// </summary>
    public static HF_OrdersController Instance { get; private set; }
    #endregion
    #region Life Cycle.
    /// <summary>
    /// Init this instance.
    /// </summary>
    void Awake()
    {
        //set as actual instance.
        Instance = this;
    }
    void Start()
    {
        // Switching profile flushes and clears the timed windows so one profile's windows do not
        // score for another; OnDestroy removes this handler.
        HF_ProfileController.Instance.ProfileChanged += ResetTimeAchievements;
    }
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // clear instance.
        Instance = null;
        // Stops pending spawns, level-end timers and the repeating registered-order update so none
        // fire on a destroyed object.
        CancelInvoke();
        // The profile controller may already be gone during teardown, so it is checked before
        // unsubscribing.
        if (HF_ProfileController.Instance)
        {
            HF_ProfileController.Instance.ProfileChanged -= ResetTimeAchievements;
        }
    }
    #endregion

    #region Orders          
    /// <summary>
    /// Player combined an item, increase achievements.
    /// </summary>
    /// <param name="type"> </param>
    public void CombinedDone(HF_Combined.ItemTypes type)
    {
        // Each item type adds one to its single matching count achievement; a type with no case
        // leaves achievements unchanged.
        switch (type)
        {
            case HF_Combined.ItemTypes.Catalogue:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.ThousandCatalogues)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
            case HF_Combined.ItemTypes.Drink:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.FiveHundredDrinks)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
            case HF_Combined.ItemTypes.Headphones:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.FiftyHeadpones)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
            case HF_Combined.ItemTypes.Parfume:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.FiftyParfumes)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
            case HF_Combined.ItemTypes.Tablet:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.FiftyTablets)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
            case HF_Combined.ItemTypes.Watch:
                foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
                {
                    if (ach.ID == HF_AchievementsController.AchievementIDs.FiftyWatches)
                    {
                        ach.Progress += 1f;
                    }
                }
                break;
        }
    }

    public void ItemDone(string id)
    {
        // Maps the item id to its combined type and reuses CombinedDone, so both paths feed the
        // same counters.
        HF_Combined.ItemTypes type = HF_ItemTypes.GetItemType(id);
        CombinedDone(type);
    }

    //call this function with premium item is done.
    public void PremiumDone()
    {
        foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
        {
            if (ach.ID == HF_AchievementsController.AchievementIDs.FiveHundredPremium)
            {
                ach.Progress += 1f;
            }
        }
    }

    /// <summary>
    /// Player served an order, increase achievements.
    /// </summary>
    public void PassengerServed(int id)
    {
        // FirstPassenger and FiftyPassengers count every served passenger, while
        // TenPassengersWithKids counts only the passenger whose id equals HF_Constants.MomPsgId.
        HF_Achievement[] achievements = HF_AchievementsController.Instance.achievements;
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].ID == HF_AchievementsController.AchievementIDs.FirstPassenger || achievements[i].ID == HF_AchievementsController.AchievementIDs.FiftyPassengers)
            {
                achievements[i].Progress += 1f;
            }
            else if (achievements[i].ID == HF_AchievementsController.AchievementIDs.TenPassengersWithKids)
            {
                if (id == HF_Constants.MomPsgId)
                {
                    achievements[i].Progress += 1f;
                }
            }
        }

        // Every open window gains this passenger, then a new window opens with served 1. Example:
        // passengers served at 0 s, 5 s and 9 s leave windows holding 3, 2 and 1, oldest first,
        // until Update closes them.
        foreach (TimedOrders to in timedOrders)
        {
            to.served++;
        }
        foreach (TimedOrders to in timedOrders2)
        {
            to.served++;
        }
        timedOrders.Add(new TimedOrders());
        timedOrders2.Add(new TimedOrders());
    }

    /// <summary>
    /// Orders finished, reset tokkens and achievement "All passengers on one level" if needed.
    /// </summary>
    private void OrdersFinished()
    {
        // reset premium items.
        if (HF_PremiumItems.Instance)
        {
            // Premium item state is reset when the orders finish, but only if a premium items
            // object exists.
            HF_PremiumItems.Instance.Reset();
        }
        foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
        {
            if (ach.ID == HF_AchievementsController.AchievementIDs.AllOnFive ||
                ach.ID == HF_AchievementsController.AchievementIDs.FiveLevelsAllPassengers ||
                ach.ID == HF_AchievementsController.AchievementIDs.AllPassangersOnTheLevel)
            {
                // A level with no lost customers adds one to each of the three all-passenger
                // achievements. A level with any loss sets the unfinished ones back to 0, so their
                // progress counts consecutive flawless levels; achievements already at their goal
                // keep their value.
                if (HF_LevelController.Instance.LostCustomers == 0)
                {
                    ach.Progress += 1f;
                }
                else
                {
                    if (ach.Progress < ach.Goal)
                    {
                        ach.Progress = 0;
                    }
                }
            }
        }
    }

    private void TimeFinished()
    {
    }
    /// <summary>
    /// Player finished the level.
    /// </summary>
    public void LevelFinished()
    {

        // TimeFinished runs here only when the level did not end through OrdersDone; OutOfTime
        // calls it itself.
        if (!allOrders)
        {
            TimeFinished();
        }
        if (OnLevelFinished != null)
        {
            OnLevelFinished();
        }

        // today's full.
        string savedDate = HF_ProfileController.Instance.CurrentProfile.GetDate();
        // The daily counter is keyed by profile index. It restarts at 0 when the saved day string
        // differs from today's, and SetDate then stores the new day.
        string currentDate = DateTime.Now.Date.ToString();
        if (savedDate != currentDate)
        {
            HF_ProfileController.Instance.CurrentProfile.SetDate();
            HF_SaveWrapper.Instance.SetInt("Profile" + HF_ProfileController.Instance.CurrentProfile.index + "LevelsToday", 0, HF_SaveController.ContainerType.Auto, 0);
        }
        int levelChallenge = HF_SaveWrapper.Instance.GetInt("Profile" + HF_ProfileController.Instance.CurrentProfile.index + "LevelsToday", 0, HF_SaveController.ContainerType.Auto, 0);

        // Only a level whose target was reached, or any level in relax mode, counts toward the
        // daily total. Example: with 2 stored for today, a cleared level stores 3 and sets
        // TwentyLevelsOneDay progress to 3; a failed level stores 2 again.
        if (HF_LevelController.Instance.IsTargetReached() || HF_GameController.Instance.IsRelaxMode)
        {
            levelChallenge += 1;
        }
        HF_SaveWrapper.Instance.SetInt("Profile" + HF_ProfileController.Instance.CurrentProfile.index + "LevelsToday", levelChallenge, HF_SaveController.ContainerType.Auto, 0);

        foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
        {
            if (ach.ID == HF_AchievementsController.AchievementIDs.TwentyLevelsOneDay)
            {
                ach.Progress = levelChallenge;
            }
        }

        // Flushes the open windows into the timed achievements before the next level begins.
        ResetTimeAchievements();
    }

    private void AchievementsCheck()
    {
        // Starts true and drops to false if either timed achievement is still unachieved; an
        // unachieved one also restarts from 0, so the new level scores its windows from scratch.
        achieved = true;
        foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
        {
            if (ach.ID == HF_AchievementsController.AchievementIDs.TenInAMinute || ach.ID == HF_AchievementsController.AchievementIDs.FivePassengersTwentySeconds)
            {
                if (!ach.IsAchieved)
                {
                    achieved = false;
                    ach.Progress = 0;
                }
            }
        }
    }

    /// <summary>
    /// Clears the level controller's timed state and this object's windows. Each window's start is
    /// pushed far into the past, so the Update call below sees every window as expired and writes
    /// its served count into Progress where that is higher. Both lists are emptied afterwards. When
    /// achieved is true, Update skips that work and the windows are simply dropped.
    /// </summary>
    private void ResetTimeAchievements()
    {
        HF_LevelController.Instance.ResetTimeAchievements();
        foreach (TimedOrders to in timedOrders)
        {
            to.time = -9999999;
        }
        foreach (TimedOrders to in timedOrders2)
        {
            to.time = -9999999;
        }
        Update();
        timedOrders.Clear();
        timedOrders2.Clear();
    }

    /// <summary>
    /// Runs each frame and is also called directly from ResetTimeAchievements. A window closes when
    /// its age passes the achievement's TimeInSeconds or its served count reaches Goal. Progress
    /// takes the best served count of any closed window and is never lowered here. Example with
    /// Goal 10 and TimeInSeconds 60: a window holding 7 at 61 s closes and raises Progress from 5
    /// to 7, while a window reaching 10 at 40 s closes at once.
    /// </summary>
    private void Update()
    {
        if (!achieved)
        {
            // Closed windows are collected first and removed after the loops, because removing
            // from a list while foreach walks it throws.
            List<TimedOrders> closedOrders = new List<TimedOrders>();
            List<TimedOrders> closedOrders2 = new List<TimedOrders>();
            foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
            {
                if (ach.ID == HF_AchievementsController.AchievementIDs.TenInAMinute)
                {
                    foreach (TimedOrders to in timedOrders)
                    {
                        if (Time.time - to.time > ach.TimeInSeconds || to.served >= ach.Goal)
                        {
                            if (to.served > ach.Progress)
                            {
                                ach.Progress = to.served;
                            }
                            closedOrders.Add(to);
                        }
                    }
                }
                else if (ach.ID == HF_AchievementsController.AchievementIDs.FivePassengersTwentySeconds)
                {
                    foreach (TimedOrders to in timedOrders2)
                    {
                        if (Time.time - to.time > ach.TimeInSeconds || to.served >= ach.Goal)
                        {
                            if (to.served > ach.Progress)
                            {
                                ach.Progress = to.served;
                            }
                            closedOrders2.Add(to);
                        }
                    }
                }
            }
            foreach (TimedOrders to in closedOrders)
            {
                timedOrders.Remove(to);
            }

            foreach (TimedOrders to in closedOrders2)
            {
                timedOrders2.Remove(to);
            }
        }
    }
    #endregion

    /// <summary>
    /// Gets or sets the number of orders left.
    /// </summary>
    public int LeftOrders
    {
        // Backed by the public _leftOrders field, so a change to either one changes the count.
        get { return _leftOrders; }
        set { _leftOrders = value; }
    }
    #region Date Streak.
    /// <summary>
    /// Returns a streak level from 1 to 3. A call within 2 seconds of the previous call steps 1 to
    /// 2 and 2 to 3, then stays at 3; a longer gap restarts at 1. Example: calls at 10 s, 11.5 s,
    /// 13 s and 16 s return 1, 2, 3 and 1.
    /// </summary>
    public int CheckStreak()
    {
        if ((Time.time - streaktime) <= 2)
        {
            //compare
            if (streaknum == 1)
                streaknum = 2;
            else if (streaknum == 2)
                streaknum = 3;
        }
        else
        {
            //reset
            streaknum = 1;
        }
        streaktime = Time.time;

        return streaknum;
    }
    #endregion
    #region Actions.
    /// <summary>
    /// Called when the controller is enabled.
    /// </summary>
    void OnEnable()
    {
        // get the level of the manager.
        _level = HF_LevelController.Instance.Level;

        // Without a level or with an empty order list, setup stops here, so LeftOrders, the timed
        // achievement check and allOrders keep their earlier values.
        if (_level == null)
        {
            // return if none.
            return;
        }
        // get orders num.
        if (_level.Orders.Length <= 0)
        {
            // return if none.
            return;
        }
        // save orders num.
        LeftOrders = _level.Orders.Length;
        // set left order num.
        HF_UIController.Instance.UpdateOrdersLeft(LeftOrders);

        // check achievements.
        AchievementsCheck();

        allOrders = false;
    }
    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void ResetOrders()
    {
        // Restarts scenario spawning from the first order and clears the open-order counters and
        // the queued orders. FivePassengersTwentySeconds restarts from 0 unless its goal is
        // already reached.
        _currentOrder = 0;
        activeOrdersClose = 0;
        activeOrdersFar = 0;
        registeredOrders.Clear();

        foreach (HF_Achievement ach in HF_AchievementsController.Instance.achievements)
        {
            if (ach.ID == HF_AchievementsController.AchievementIDs.FivePassengersTwentySeconds)
            {
                if (ach.Progress < ach.Goal)
                    ach.Progress = 0;
            }
        }

    }
    /// <summary>
    /// Called when the game starts.
    /// </summary>
    public void StartGame()
    {

        // VIP flags are rearranged only when the level asks for some VIP orders but fewer than its
        // total order count.
        if (_level.VipOrdersNumber > 0 && _level.VipOrdersNumber < _level.Orders.Length)
        {
            // Unless the tutorial wants its first order to be VIP, all flags are cleared before
            // the random pick, so earlier flags do not add to the count.
            if (!HF_Tutorial.Instance || (HF_Tutorial.Instance && !HF_Tutorial.Instance.FirstOrderIsVIP))
            {
                foreach (HF_Order _order in _level.Orders)
                {
                    _order.IsVIP = false;
                }
            }

            if (HF_Tutorial.Instance && HF_Tutorial.Instance.FirstOrderIsVIP)
            {
                _level.Orders[0].IsVIP = true;
            }
            else
            {
                // Candidate slots keep the same indices as the level orders. Index 0 and alarm
                // orders whose Order1 contains "sleep!" stay null, so random draws that land on
                // them are retried.
                HF_Order[] levelOrders = new HF_Order[_level.Orders.Length];
                for (int i = 1; i < _level.Orders.Length; i++)
                {
                    if (!_level.Orders[i].Order1.Contains("sleep!"))
                        levelOrders[i] = _level.Orders[i];
                }

                int CountVIP = 0;
                // Draws random indices until VipOrdersNumber draws have hit non-null slots.
                // Example: with 5 orders where order 2 is an alarm, only indices 1, 3 and 4 can
                // become VIP.
                do
                {
                    int rand = UnityEngine.Random.Range(0, levelOrders.Length);

                    if (levelOrders[rand] != null)
                    {
                        _level.Orders[rand].IsVIP = true;
                        CountVIP++;
                    }
                }
                while (CountVIP < _level.VipOrdersNumber);
            }

        }
        // set up each orders.
        float maxOrderEndTime = 10f; // levels has to have at least 10 secs anyway.
        // loops through orders.
        for (int i = 0; i < _level.Orders.Length; i++)
        {
            // grab each order time.
            float time = HF_Utils.dcsec(_level.Orders[i].Time * HF_LocationTiming.Instance.TimeMultiplier);
            // Each scaled start time schedules one SpawnNextOrder call and can raise the latest
            // start time, which never drops below 10 seconds. Example: scaled starts of 5, 30 and
            // 60 seconds give a maximum of 60.
            maxOrderEndTime = Mathf.Max(maxOrderEndTime, time);
            // set an invocation for the next order.
            Invoke("SpawnNextOrder", time);
        }
        // store the start time.
        startTime = Time.time;

        // With the starts in the example above and a last-order duration of 15, LevelTime is 60 +
        // 15 = 75.
        HF_Order lastOrder = _level.Orders[_level.Orders.Length - 1];
        // The level ends when the latest order's start time has passed (at least 10 seconds),
        // scaled by the location multiplier, plus the last order's own duration.
        HF_LevelController.Instance.LevelTime = maxOrderEndTime + lastOrder.GetOrderDuration();

        // The first level of the HawaiiLocation location schedules neither OutOfTime nor the end
        // effects.
        if (HF_GameController.Instance.CurrentLevelName == "Level 1" && HF_GameController.Instance.CurrentLevelLocation == "HawaiiLocation")
        {
            // no time limit on the first Hawaii level.
        }
        else
        {
            // The end effects start HF_Constants.LevelEndEffectsStartTimings seconds before
            // OutOfTime fires.
            Invoke("OutOfTime", HF_LevelController.Instance.LevelTime);
            // set an invocation for applying effects to the end.
            Invoke("LevelEndEffects", HF_LevelController.Instance.LevelTime - HF_Constants.LevelEndEffectsStartTimings);
        }
    }
    /// <summary>
    /// Cancels every pending Invoke on this component, including scheduled spawns, the level timers
    /// and the registered-order repeat, and zeroes the open counters. It leaves _currentOrder
    /// alone; ResetOrders restarts it.
    /// </summary>
    public void OnReset()
    {
        activeOrdersFar = 0;
        activeOrdersClose = 0;
        registeredOrders.Clear();
        CancelInvoke();
    }



    public void OrdersDone()
    {
        // The level end waits half a second, while the all-passenger achievements are scored at
        // once; allOrders then tells LevelFinished to skip TimeFinished.
        Invoke("OutOfOrders", 0.5f);
        OrdersFinished();
        allOrders = true;
    }
    private void LevelEndEffects()
    {
        // play sound.
        HF_AudioController.Play("TheEndIsNear", false);

        // check if we have a particle.
        GameObject effectPrefab = Resources.Load<GameObject>("FX/TimerEndParticle");
        // The particle is optional: when Resources has no FX/TimerEndParticle prefab, only the
        // sound plays.
        if (effectPrefab != null)
        {
            // instantiate one.
            GameObject particle = Instantiate(effectPrefab, HF_UILevelTimer.Instance.transform.position, Quaternion.identity) as GameObject;
            // set parent for scalability on click and layering.
            particle.transform.parent = HF_UIController.Instance.UpArrowButton.transform.parent.parent.Find("HUDMain");
        }
    }
    /// <summary>
    /// Does nothing itself. A pending Invoke of it acts as a five-second lock that makes
    /// OutOfOrders and OutOfTime return early, so the level is not ended twice.
    /// </summary>
    void LvlEndDelay()
    {

    }
    void OutOfOrders()
    {
        if (IsInvoking("LvlEndDelay"))
            return;
        HF_LevelController.Instance.LevelEnded();
        // CancelInvoke must come before the LvlEndDelay Invoke, or it would cancel the lock as
        // well; it also stops further spawns and the registered-order repeat.
        CancelInvoke();
        registeredOrders.Clear();
        Invoke("LvlEndDelay", 5);
    }

    /// <summary>
    /// Called when the time is out.
    /// </summary>
    public void OutOfTime()
    {
        if (IsInvoking("LvlEndDelay"))
            return;
        if (HF_Tutorial.Instance)
        {
            // A running tutorial is removed at once, and the time scale is restored to normal.
            DestroyImmediate(HF_Tutorial.Instance.gameObject);
            Time.timeScale = 1.0f;
        }
        // increase the lostcustomers to too many.
        HF_LevelController.Instance.LostCustomers += activeOrdersClose + activeOrdersFar;
        TimeFinished();
        OrdersFinished();
        // call the level controller
        HF_LevelController.Instance.LevelEnded();
        CancelInvoke();
        registeredOrders.Clear();
        Invoke("LvlEndDelay", 5);
    }
    /// <summary>
    /// Called when the controller is disabled.
    /// </summary>
    void OnDisable()
    {
        // Restores the time scale and drops all timers and queued orders, so nothing from this
        // level fires while the component is disabled.
        Time.timeScale = 1.0f;
        CancelInvoke();
        registeredOrders.Clear();
    }
    /// <summary>
    /// Updates the active orders.
    /// </summary>
    /// <param name="isClose">If set to <c>true</c> is close.</param>
    /// <param name="increase">If set to <c>true</c> increase.</param>
    public void UpdateActiveOrders(bool isClose, bool increase)
    {
        // increase case.
        if (increase)
        {
            // increase closs if close target.
            if (isClose)
            {
                // Open orders are tracked separately as close or far. Each increase must be
                // matched by a decrease with the same isClose value, or the counts never return to
                // 0 and this method never reaches OrdersDone.
                activeOrdersClose++;
            }
            else
            {
                // increase far.
                activeOrdersFar++;
            }
        }
        else
        {
            // The level counts as done only when LeftOrders is 0 and both counters are 0; the
            // arrows are refreshed after every change either way.
            if (isClose)
            {
                activeOrdersClose--;
            }
            else
            {
                activeOrdersFar--;
            }
        }

        // check if all targets reached. 
        if (LeftOrders == 0 && activeOrdersClose == 0 && activeOrdersFar == 0)
        {
            // kill all orders.
            OrdersDone();
        }

        // update arrows.
        HF_UIController.Instance.UpdateArrows();
    }
    /// <summary>
    /// Called when spawning a new order.
    /// </summary>
    public void SpawnNextOrder()
    {
        // spawn the order.
        SpawnOrder(-1, -1, string.Empty, null);
    }
    /// <summary>
    /// Queues an order for a later respawn and starts one repeating two-second update if none is
    /// running. The repeat keeps running after the queue empties until a CancelInvoke stops it.
    /// </summary>
    public void RegisterOrder(HF_Order order)
    {
        registeredOrders.Add(order);
        if (!IsInvoking("UpdateRegisteredOrders"))
        {
            InvokeRepeating("UpdateRegisteredOrders", 2f, 2f);
        }
    }
    private void UpdateRegisteredOrders()
    {
        if (registeredOrders.Count < 1)
        {
            return;
        }
        // The most recently registered order is spawned first, as a custom order. It is removed
        // after SpawnOrder returns, whether or not the spawn succeeded, so one order leaves the
        // queue per tick.
        int lastOrder = registeredOrders.Count - 1;
        HF_Order orderToDelete = registeredOrders[lastOrder];
        SpawnOrder(-1, -1, string.Empty, orderToDelete);
        registeredOrders.RemoveAt(lastOrder);
    }
    /// <summary>
    /// Spawns the order.
    /// </summary>
    public bool SpawnOrder(int chairId = -1, int time = -1, string orderId = "", HF_Order customOrder = null)
    {
        bool success = true;
        // Premium and booklet ids fail early when a chair with the requested id has an OrderState
        // below 0.
        if (orderId.Length > 0)
        {
            if (orderId.Contains("Premium") || orderId.Contains("booklet"))
            {
                foreach (HF_RowOfChairs row in HF_ChairsManager.Instance.RowOfChairs)
                {
                    foreach (HF_Chair chair in row.Chairs)
                    {
                        if (chair.Id == chairId && chair.OrderState < 0f)
                        {
                            success = false;
                            return success;
                        }
                    }
                }
            }
        }


        bool isScenario = false;
        HF_Order order = null;
        // The order comes from customOrder if one is given. Otherwise it is built from the
        // explicit chair, time and id when all three are set, or else taken from the level's
        // scenario list. Only the scenario path advances _currentOrder and marks the cloud as
        // scenario, and it does so before the checks below, so a failed scenario spawn still uses
        // up its slot.
        if (customOrder != null)
        {
            order = customOrder;
        }
        else if (chairId != -1 && time != -1 && !string.IsNullOrEmpty(orderId))
        {
            order = new HF_Order();
            order.ChairId = chairId;
            order.Order1 = orderId;
            order.Order2 = string.Empty;
            order.Time = time;
        }
        else
        {
            isScenario = true;
            // get order.
            order = _level.Orders[_currentOrder];
            // increase currentorder.
            _currentOrder++;
        }
        // Order text containing a space makes the spawn fail without creating a cloud.
        if (order.Order1.Contains(" "))
        {
            success = false;
        }

        if (order.Order2.Contains(" "))
        {
            success = false;
        }

        if (success)
        {
            // get chair controller.
            HF_Chair chair = (HF_ChairsManager.Instance == null) ? null : HF_ChairsManager.Instance.GetChair(order.ChairId);

            // A missing chairs manager or chair leaves success true even though no cloud is made.
            if (chair)
            {
                // set cloudtype as up.
                HF_CloudType cloudType = HF_CloudType.Up;
                // if its odd set it as down.
                if (HF_ChairsManager.Instance.IsOddRow(chair.Id))
                {
                    cloudType = HF_CloudType.Down;
                }
                // instatiate cloud.
                string prefix = (order.Order1.Contains("sleep!")) ? "Alarm" : (order.IsVIP) ? "VIP" : string.Empty;

                // Prefab names join a prefix with the row direction, and alarm takes precedence
                // over VIP. Example: a VIP order on an odd row loads VIPOrderCloudDown, and an
                // alarm order on an even row loads AlarmOrderCloudUp.
                GameObject newOrderCloud = Instantiate(GetPrefab(prefix + "OrderCloud" + cloudType.ToString())) as GameObject;
                // check cloud.
                if (newOrderCloud != null)
                {
                    // set orders for the chair. orders.
                    if (!chair.SetOrderCloud(newOrderCloud.transform, cloudType, order))
                    {
                        // When the chair refuses the cloud, the cloud is destroyed and true is
                        // still returned.
                        DestroyImmediate(newOrderCloud);
                        return success;
                    }

                    // get cloud controller.
                    HF_OrderCloudBase orderCloud = newOrderCloud.GetComponent<HF_OrderCloudBase>();
                    orderCloud.IsScenario = isScenario;
                    //set order.
                    orderCloud.Orders = new string[2];
                    if (prefix == "Alarm")
                    {
                        orderCloud.Orders = new string[2];
                        // Alarm text is split around the first "!" and the first "-" after it.
                        // Example: "sleep!a-b" gives Orders[0] "a" and Orders[1] "b".
                        orderCloud.Orders[0] = order.Order1.Substring(order.Order1.IndexOf("!") + 1);
                        orderCloud.Orders[0] = orderCloud.Orders[0].Substring(0, orderCloud.Orders[0].IndexOf("-"));
                        orderCloud.Orders[1] = order.Order1.Substring(order.Order1.IndexOf("-") + 1);
                    }
                    else
                    {
                        orderCloud.Orders[0] = order.Order1;
                        orderCloud.Orders[1] = order.Order2;
                    }
                    // set chair id.
                    orderCloud.ChairID = order.ChairId;
                    // set order.
                    orderCloud.Order = order;
                    // failsafe for spawn state.
                    if (OnSpawn != null)
                    {
                        // OnSpawn fires for every cloud created. OnNewOrder fires only while a
                        // tutorial exists, after the tutorial's current interactable is set to
                        // this cloud.
                        OnSpawn();
                    }
                    // check tutorial.
                    if (HF_Tutorial.Instance)
                    {
                        HF_Tutorial.Instance.CurrentOrder = orderCloud.GetComponent<HF_Interactable>();
                        if (OnNewOrder != null)
                        {
                            OnNewOrder();
                        }
                    }
                }
            }
        }
        return success;
    }

    /// <summary>
    /// Gets the prefab.
    /// </summary>
    /// <returns>The prefab.</returns>
    /// <param name="id">Identifier.</param>
    GameObject GetPrefab(string id)
    {
        // load the prefab.            
        return Resources.Load(id, typeof(GameObject)) as GameObject;
    }
    #endregion
    #region Members.    
    /// <summary>
    ///  Gets or sets the left orders number.
    /// </summary>
    public int _leftOrders;
    /// <summary>
    /// The total number of order revealed that is close to the target but not revealed.
    /// </summary>
    [HideInInspector]
    public int activeOrdersClose;
    /// <summary>
    /// The total number of order revealed that is far from target.
    /// </summary>
    [HideInInspector]
    public int activeOrdersFar;
    /// <summary>
    /// Occurs when spawning a new cloud.
    /// </summary>
    public System.Action OnNewOrder;
    /// <summary>
    /// Occurs when a new order needed( cause we can revert back something which can fail ).
    /// </summary>
    public System.Action OnSpawn;
    // counter for determining the streak.                
    private int streaknum = 1;
    // time controller for determining the streak.     
    private float streaktime;
    // count the current order.
    private int _currentOrder;
    // stores the level.
    private HF_Level _level;
    // store the start time.
    private float startTime;
    /// <summary>
    /// Orders waiting to be respawned by UpdateRegisteredOrders, taken last in first out; the list
    /// is cleared on reset, on level end and on disable.
    /// </summary>
    private List<HF_Order> registeredOrders = new List<HF_Order>();
    #endregion
}
