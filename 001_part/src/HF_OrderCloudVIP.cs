/*
 * Runs a VIP order cloud above a chair that holds up to two orders, each either a plain item id or
 * a combined order written "base:part+part". Start builds the order icons under the middle anchor,
 * sets the countdown and marks the chair as ordering; FixedUpdate drains TimeLeft, redraws the bar
 * and passenger emotion, and calls NoTimeLeft at zero. OnInteraction accepts a dropped object by
 * the same matching that IsRightOrders uses for hover glow, and OrderDone removes the served icon
 * and adds 1.5 times its price. Serving an order while another remains adds time back; serving the
 * last one pays proceeds plus a gratuity scaled by the time left and destroys the cloud.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class HF_OrderCloudVIP : HF_OrderCloudBase {
    [SerializeField] private Transform _middleAnchor;
    /// <summary>
    /// Set by FillCloudByOrderInfo when order 0 or order 1 contains ":"; only then do OnInteraction
    /// and IsRightOrders look for an HF_Combined on the dropped object.
    /// </summary>
    private bool _isFirstCombined;
    private bool _isSecondCombined;
    [SerializeField] private tk2dUIProgressBar _progressBar;
    [SerializeField] private tk2dClippedSprite _progressBarSprite;
    [SerializeField] private Transform _doneParticleAnchor;
    private HF_Chair _chr;
    /// <summary>
    /// TimeLeft counts down from MaxTime by the fixed step, and OrderDone can add time back but
    /// never past MaxTime.
    /// </summary>
    internal float MaxTime;
    internal float TimeLeft;
    /// <summary>
    /// The full order time, kept as the divisor for the gratuity ratio in OrderDone.
    /// </summary>
    private float TT;
    /// <summary>
    /// Running total of 1.5 times the price of each order served so far; paid when the last icon is
    /// served or when time runs out.
    /// </summary>
    private int _totalSumOfAllItems;
    private HF_Passenger _psg;
    /// <summary>
    /// Set once by NoTimeLeft; OnDestroy reads it to pick the passenger's closing state.
    /// </summary>
    private bool failed = false;

    /// <summary>
    /// The glow result is worked out once per hover and cached until OnSelectionLost clears both
    /// flags.
    /// </summary>
    private bool _glowingAllowed;
    private bool _checkedForGlowing;

    /// <summary>
    /// Parsed parts of orders 0 and 1: index 0 is the combined base id and the rest are the parts
    /// after ":" split on '+', so "a:b+c" gives ["a","b","c"] and "a:" gives ["a",""].
    /// </summary>
    private List<string> _ids1 = new List<string>();
    private List<string> _ids2 = new List<string>();

    private void Start() {
        if (_doneParticleAnchor == null) {
            _doneParticleAnchor = transform;
        }

        // The anchor is always replaced by the first child, whatever was assigned in the
        // inspector.
        _middleAnchor = transform.GetChild(0).transform;
        int needed = 0;
        if (Orders.Length > 0) {
            bool allEmpty = false;
            bool allEmptysecond = false;
            string o = Orders[0];
            // Reads Orders[1] as well, so a non-empty Orders needs at least two entries.
            if (Orders[0].Length > 0) {
                FillCloudByOrderInfo(0);
                needed += o.Contains(":")
                    ? HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(0).ToArray(), 1)
                    : HF_InteractableManager.Instance.GetSumOfAllItemsById(new[] { o }, 0);

                // allEmpty and allEmptysecond become true when that order slot holds an order, not
                // when it is empty.
                allEmpty = true;

            }

            if (Orders[1].Length > 0) {
                o = Orders[1];
                FillCloudByOrderInfo(1);
                needed += o.Contains(":")
                    ? HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(1).ToArray(), 1)
                    : HF_InteractableManager.Instance.GetSumOfAllItemsById(new[] { o }, 0);

                allEmptysecond = true;
            }

            // With only one order present, its icon is moved to x = 0 so it sits centred instead
            // of at the left or right offset.
            if ((!allEmpty || !allEmptysecond) && _middleAnchor.childCount > 0) {
                var thirdElement = _middleAnchor.GetChild(0);
                thirdElement.localPosition = new Vector3(0, thirdElement.localPosition.y, thirdElement.localPosition.z);
            }
        }

        if (!_progressBar) {
            _progressBar = GetComponentInChildren<tk2dUIProgressBar>();
        }

        if (_progressBarSprite == null) {
            _progressBarSprite = _progressBar.gameObject.GetComponentInChildren<tk2dClippedSprite>();
        }

        HF_LocationTiming lt = HF_LocationTiming.Instance;
        // The order time is the location's unique order timing, converted by HF_Utils.dcsec and
        // scaled by the location multiplier.
        TT = lt.TimeMultiplier * HF_Utils.dcsec(lt.UniqueOrderTiming);
        if (HF_GameController.Instance.IsFirstLaunchOfFirstLevel) {
            // On the very first launch of the first level the order never effectively runs out.
            TT = int.MaxValue;
        }

        MaxTime = TT;
        TimeLeft = MaxTime;

        _psg = transform.parent.parent.GetComponentInChildren<HF_Passenger>();

        _chr = transform.parent.parent.GetComponent<HF_Chair>();
        // -1 marks the chair as having a live order; LocalDestroy later overwrites it with the
        // level time at which the order ended.
        _chr.OrderState = -1;

        // Registers the order as active; LocalDestroy unregisters it with the same chair-id test
        // and false.
        HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, true);

        // Lerp(0,1,InverseLerp(0,MaxTime,TimeLeft)) is TimeLeft / MaxTime clamped to 0..1, so the
        // bar starts full.
        _progressBar.Value = Mathf.Lerp(0, 1, Mathf.InverseLerp(0, MaxTime, TimeLeft));

        UpdateProgressBarColor();

        int wayId = HF_WaypointsController.Instance.CurrentWaypoint;
        // Plays the near request sound for chairs below 27 at waypoint 2 or above 27 at waypoint
        // 3, and the far one otherwise, including chair 27.
        if ((wayId == 2 && _chr.Id < 27) || (wayId == 3 && _chr.Id > 27)) {
            HF_AudioController.Play("gameplay_vip_request");
        } else {
            HF_AudioController.Play("gameplay_vip_request_far");
        }
    }

    private bool IsAvailableRow() {
        // The row is the first decimal digit of ChairID; for example chair 34 is row 3, which
        // waypoint 2 blocks.
        int currentRow = int.Parse(ChairID.ToString().Substring(0, 1));

        // Waypoint 0 blocks every row, waypoint 1 blocks rows 1 and 2, waypoint 2 blocks rows 3
        // and 4, and any other waypoint allows all rows.
        switch (HF_WaypointsController.Instance.CurrentWaypoint) {
            case 0:
                return false;
            case 1:
                if (currentRow == 1 || currentRow == 2) {
                    return false;
                }
                break;
            case 2:
                if (currentRow == 3 || currentRow == 4) {
                    return false;
                }

                break;
            default:
                return true;
        }
        return true;
    }

    public override bool OnInteraction(HF_Interactable dropped) {
        // Drops onto a blocked row are rejected with the bad-food sound before any matching.
        if (!IsAvailableRow()) {
            HF_AudioController.Play("gameplay_bad_food");
            return false;
        }

        string s = string.Empty;

        HF_ItemChild itemChild = null;

        if (_isSecondCombined || _isFirstCombined) {
            HF_Combined combined = dropped.gameObject.GetComponent<HF_Combined>();
            if (combined) {
                s = combined.Id;

                bool isOrderFirst = false;
                bool isOrderSecond = false;

                /********************************Order 1 'Scan'************/
                int orderId = 0;
                // Rebuilds the name "base:part1+part2" from the parsed ids; it equals the original
                // order string, which FillCloudByOrderInfo gave the icon as its name.
                string orderName = getId(orderId, 0) + ":";
                for (int i = 1; i <= getIds(orderId).Count - 1; i++) {
                    orderName += getId(orderId, i); // part of a name of order

                    if (i <= getIds(orderId).Count - 2) {
                        orderName += "+";
                    }
                }

                // The icon exists only while that order is unserved, so an order already served
                // cannot match again.
                Transform target = _middleAnchor.FindChild(orderName);

                if (getId(orderId, 0) == combined.Id) {
                    isOrderFirst = true;
                }

                if (target && isOrderFirst) {
                    // A match means the parts from index 1 match, or the order has an empty first
                    // part (as in "a:") and the dropped combined is empty. Index 1 exists because
                    // Split always yields at least one part.
                    if (combined.IdsMatches(getIds(orderId).ToArray(), 1) ||
                        (getIds(orderId).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(orderId).ToArray()[1]) &&
                         combined.IsEmpty())) {

                        // Success effects run before OrderDone, which gets the order index so it
                        // can price this order's parts, and the dropped object is destroyed last.
                        OnSuccessOrder(dropped);
                        OrderDone(target.name, orderId);
                        HF_OrdersController.Instance.CombinedDone(combined.ItemType);
                        dropped.Destroy();
                        return true;
                    }
                }

                /*********************Order 2 'Scan' ******************/

                orderId = 1;

                if (getId(orderId, 0) == combined.Id) {
                    isOrderSecond = true;
                }

                orderName = getId(orderId, 0) + ":";
                for (int i = 1; i <= getIds(orderId).Count - 1; i++) {
                    orderName += getId(orderId, i);

                    if (i <= getIds(orderId).Count - 2) {
                        orderName += "+";
                    }
                }

                target = _middleAnchor.FindChild(orderName);


                if (target && isOrderSecond) {
                    if (combined.IdsMatches(getIds(orderId).ToArray(), 1) ||
                        (getIds(orderId).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(orderId).ToArray()[1]) &&
                         combined.IsEmpty())) {

                        OnSuccessOrder(dropped);
                        OrderDone(target.name, orderId);
                        HF_OrdersController.Instance.CombinedDone(combined.ItemType);
                        dropped.Destroy();
                        return true;
                    }
                }

            } else {
                // If a combined order is pending but the dropped object is not combined, it still
                // gets checked as a plain item.
                itemChild = dropped.gameObject.GetComponent<HF_ItemChild>();
            }
        } else {
            itemChild = dropped.gameObject.GetComponent<HF_ItemChild>();
        }

        if (itemChild) {
            s = itemChild.Id;
            // A plain item must equal one order string exactly; OrderDone gets the default index
            // 0, which a plain id without ":" never uses for pricing.
            if (Orders[0] == s || Orders[1] == s) {
                HF_OrdersController.Instance.ItemDone(itemChild.Item.ID);

                OnSuccessOrder(dropped);
                OrderDone(s);
                dropped.Destroy();
                return true;
            }
        }

        HF_AudioController.Play("gameplay_bad_food");
        return false;
    }

    private void LocalDestroy() {
        var hud = HF_HUDMapController.Instance;
        if (hud) {
            hud.DeactivateOrder(ChairID);
        }
        // Branches on Orders[0] as it stands when called; OrderDone calls this before it clears
        // the served order strings.
        if (!Orders[0].Contains("Premium")) {
            if (Orders[0] == "booklet") {
                HF_PremiumItems.Instance.BookletsOrdersLost += 1;
                // A booklet order can lead to a new booklet or premium item being generated once
                // the level timer reports at least 0.5.
                if (HF_UILevelTimer.Instance.GetTimeDoneInPercents() >= 0.5f) {
                    HF_PremiumItems.Instance.GenerateBookletOrPremium(true);
                }
                if (IsScenario) {
                    HF_OrdersController.Instance.LeftOrders -= 1;
                    HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
                }
            } else {
                // Ordinary orders always reduce the orders-left count; booklet and Premium orders
                // reduce it only in a scenario.
                HF_OrdersController.Instance.LeftOrders -= 1;
                HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
            }
        } else {
            if (IsScenario) {
                HF_OrdersController.Instance.LeftOrders -= 1;
                HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
            }
        }

        _chr.OrderState = HF_UILevelTimer.Instance.GetCurrentTime();
        HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, false);

        // Destroy takes effect later, so FixedUpdate can still run in between, which is why
        // NoTimeLeft guards with failed.
        Destroy(gameObject);
    }

    private void FixedUpdate() {
        // Once time is out, each further fixed step goes to NoTimeLeft, which acts only the first
        // time.
        if (TimeLeft <= 0) {
            NoTimeLeft();
            return;
        }

        TimeLeft -= Time.fixedDeltaTime;
        _progressBar.Value = Mathf.Lerp(0, 1, Mathf.InverseLerp(0, MaxTime, TimeLeft));

        UpdateProgressBarColor();

        if (_psg) {
            // The passenger emotion takes the bar as a whole percentage; for example a bar of 0.42
            // gives 42.
            _psg.UpdateEmotion((int)(_progressBar.Value * 100));
        }
    }

    private void UpdateProgressBarColor() {
        // Truncated percentage of time left: above 75 uses "progress", 51 to 75 "progress1", 21 to
        // 50 "progress2", and 20 or less "progress3"; for example 60% gives "progress1".
        int time = (int)Mathf.Lerp(0, 100, Mathf.InverseLerp(0, MaxTime, TimeLeft));

        if (time > 75) {
            _progressBarSprite.SetSprite("progress");
        } else if (time > 50) {
            _progressBarSprite.SetSprite("progress1");
        } else if (time > 20) {
            _progressBarSprite.SetSprite("progress2");
        } else {
            _progressBarSprite.SetSprite("progress3");
        }
    }

    private void OrderDone(string order, int orderNum = 0) {
        int streakCount = HF_OrdersController.Instance.CheckStreak();
        // Only streak counts 1 to 3 play a sound; any other count plays none.
        switch (streakCount) {
            case 1:
                HF_AudioController.Play("good_food");
                break;
            case 2:
                HF_AudioController.Play("good_food_2");
                break;
            case 3:
                HF_AudioController.Play("good_food_3");
                break;
        }

        if (Application.isPlaying) {
            Transform cTarget = _middleAnchor.FindChild(order);
            if (cTarget) {
                // DestroyImmediate is used so that the childCount checks below already see this
                // icon gone.
                DestroyImmediate(cTarget.gameObject);
            }
        }

        // A served booklet pays nothing; it is counted and the cloud closes at once.
        if (order == "booklet") {
            HF_OrdersController.Instance.PassengerServed(-1);
            HF_PremiumItems.Instance.BookletsOrdersDone += 1;
            LocalDestroy();
            return;
        }

        // A combined order is priced by its parts from index 1 of its own id list, and a plain
        // order by its id.
        var priceById = order.Contains(":")
            ? HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(orderNum).ToArray(), 1)
            : HF_InteractableManager.Instance.GetSumOfAllItemsById(new[] { order }, 0);

        if (order.Contains("Premium") && !IsScenario) {
            // The premium price is looked up by Orders[0] without its final character, whichever
            // order was served.
            priceById = HF_PremiumItems.Instance.GetPremiumPriceById(Orders[0].Substring(0, Orders[0].Length - 1));
            HF_OrdersController.Instance.PremiumDone();
        } else if (_middleAnchor.childCount <= 0) {
            HF_LevelController.Instance.ServCustomers++;
        }

        // For example, a price of 20 adds 30 to the total.
        _totalSumOfAllItems += (int)(priceById * 1.5f);
        GameObject s = Resources.Load("FX/OrderVipDone", typeof(GameObject)) as GameObject;
        if (s) {
            s = Instantiate(s, _doneParticleAnchor.position, Quaternion.identity) as GameObject;
        }

        if (_middleAnchor.childCount <= 0) {
            float seconds = TimeLeft;

            // Gratuity is the total times TimeLeft / TT, truncated; for example a total of 60 with
            // 15 of 30 left gives 30, shown as "60 + 30".
            int gratuity = (int)(_totalSumOfAllItems * seconds / TT);
            if (gratuity < 0) {
                gratuity = 0;
            }
            string sum = _totalSumOfAllItems.ToString();
            if (gratuity > 0) {
                sum += " + " + gratuity;
            }

            HF_LevelController.Instance.Proceeds += _totalSumOfAllItems;
            HF_LevelController.Instance.Gratuity += gratuity;
            HF_LevelController.Instance.AddPoints(_totalSumOfAllItems + gratuity, sum, transform.position);
            if (_psg != null) {
                // The passenger id is the second '.'-separated part of the passenger object's name
                // without "(Clone)"; for example "x.7(Clone)" gives 7.
                int passengerId = int.Parse(_psg.name.Split(new[] { '.' })[1].Replace("(Clone)", string.Empty));
                HF_OrdersController.Instance.PassengerServed(passengerId);
            }
            LocalDestroy();
        } else {
            // A partial serve adds back 10 times the converted price, capped at MaxTime.
            TimeLeft += 10 * HF_Utils.dcsec(priceById);
            if (TimeLeft > MaxTime) {
                TimeLeft = MaxTime;
            }
        }

        // Clearing the served order string keeps the plain-item check from matching it again.
        for (int i = 0; i < Orders.Length; i++) {
            if (Orders[i] == order) {
                Orders[i] = string.Empty;
            }
        }

        // Each served order advances the FiftyVipOrders achievement by one step.
        foreach (var achievement in HF_AchievementsController.Instance.achievements) {
            if (achievement.ID == HF_AchievementsController.AchievementIDs.FiftyVipOrders) {
                achievement.Progress++;
            }
        }
    }

    private void NoTimeLeft() {
        // Several fixed steps can run before the destroy takes effect; the order is lost once.
        if (failed) return;
        failed = true;
        // On timeout the customer counts as lost, but orders already served still pay their total,
        // without a gratuity.
        HF_LevelController.Instance.LostCustomers++;
        if (_totalSumOfAllItems > 0) {
            HF_LevelController.Instance.AddPoints(_totalSumOfAllItems, _totalSumOfAllItems.ToString(), transform.position);
            HF_LevelController.Instance.Proceeds += _totalSumOfAllItems;
        }
        LocalDestroy();
    }

    private void FillCloudByOrderInfo(int orderId) {
        string s = Orders[orderId];
        // Order 0 is placed at the negative x offset and order 1 at the positive one.
        Vector3 target = new Vector3(HF_Constants.OrderOffset * (orderId <= 0 ? -1 : 1), 0, 0);

        if (s.Contains(":")) {
            if (orderId == 0) {
                _isFirstCombined = true;
            } else if (orderId == 1) {
                _isSecondCombined = true;
            }

            // The list is cleared before parsing so that filling the same order again does not
            // append duplicate parts.
            clearId(orderId);

            addId(orderId, s.Substring(0, s.IndexOf(":")));
            addIds(orderId, s.Substring(s.IndexOf(":") + 1).Split('+'));

            // Looks for a prefab whose HF_Combined id equals the order's base id. Cup spawners
            // search the machines, other spawners use their own prefab when active or in the safe,
            // and if neither matches the pots are searched. The first spawner that yields a clone
            // ends the loop.
            for (int i = 0; i < HF_InteractableManager.Instance.Spawners.Count; i++) {
                HF_Spawner spawner = HF_InteractableManager.Instance.Spawners[i];

                GameObject sc = null;
                HF_Combined cmb = null;

                if (spawner.MachineCup != null) {
                    List<HF_Machine> m = HF_InteractableManager.Instance.Machines;
                    for (int j = 0; j < m.Count; j++) {
                        if (m[j].PrefabToSpawn) {
                            HF_Combined tc = m[j].PrefabToSpawn.GetComponent<HF_Combined>();
                            if (tc && tc.Id == getId(orderId, 0)) {
                                sc = m[j].PrefabToSpawn;
                                cmb = tc;
                                break;
                            }
                        }
                    }
                } else if (spawner.PrefabToSpawn && spawner.PrefabToSpawn.GetComponent<HF_Combined>()) {
                    if (spawner.gameObject.activeSelf || spawner.IsInSafe) {
                        cmb = spawner.PrefabToSpawn.GetComponent<HF_Combined>();
                        if (cmb.Id != getId(orderId, 0)) {
                            cmb = null;
                        } else {
                            sc = spawner.PrefabToSpawn;
                        }
                    }
                }

                if (!sc && !cmb && HF_InteractableManager.Instance.Pots.Count > 0) {
                    var pots = HF_InteractableManager.Instance.Pots;
                    for (int j = 0; j < pots.Count; j++) {
                        if (pots[j].PrefabToSpawn) {
                            HF_Combined tc = pots[j].PrefabToSpawn.GetComponent<HF_Combined>();
                            if (tc && tc.Id == getId(orderId, 0)) {
                                sc = pots[j].PrefabToSpawn;
                                cmb = tc;
                                break;
                            }
                        }
                    }
                }

                if (cmb && sc) {
                    GameObject clone = (GameObject)Instantiate(sc);
                    if (clone) {
                        clone.transform.parent = _middleAnchor;
                        clone.transform.localScale = Vector3.one;
                        // The icon is named with the full order string, the name that the matching
                        // code rebuilds and OrderDone looks up.
                        clone.name = s;

                        HF_Combined c = clone.GetComponent<HF_Combined>();
                        c.transform.localPosition = target + c.GetOffset(orderId <= 0 ? -1 : 1);

                        // The icon shows the ordered parts, passed from index 1 of the id list.
                        c.SetComponentsByID(getIds(orderId).ToArray(), 1, true);

                        // Passes whether a second order exists and whether this icon is the second
                        // one.
                        c.OnBecameImage(Orders[1].Length > 0, orderId != 0);
                        break;
                    }
                }
            }
        } else {
            // A plain order uses the shared drag texture of the first item whose IDIfEnabled
            // equals the order id; with no such item no icon is made.
            List<HF_Item> sl = HF_InteractableManager.Instance.Items;
            for (int i = 0; i < sl.Count; i++) {
                HF_Item it = sl[i];
                if (s == it.IDIfEnabled) {
                    GameObject c = it.GetSharedDragTexture();

                    c.transform.parent = _middleAnchor;
                    c.name = s;

                    HF_ItemChild pc = c.GetComponent<HF_ItemChild>();
                    pc.transform.localPosition = target + pc.GetOffset(orderId <= 0 ? -1 : 1);

                    pc.OnBecameImage(Orders[1].Length > 0, orderId != 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same matching as OnInteraction but changes nothing and skips the row check;
    /// OnSelectionActive uses it to decide on glowing.
    /// </summary>
    private bool IsRightOrders(GameObject dropped) {
        if (!dropped) {
            return false;
        }
        string s = string.Empty;

        HF_ItemChild itemChild = null;

        if (_isSecondCombined || _isFirstCombined) {
            HF_Combined combined = dropped.gameObject.GetComponent<HF_Combined>();
            if (combined) {
                s = combined.Id;

                bool isOrderFirst = false;
                bool isOrderSecond = false;

                /********************************Order 1 'Scan'************/
                int orderId = 0;
                string orderName = getId(orderId, 0) + ":";
                for (int i = 1; i <= getIds(orderId).Count - 1; i++) {
                    orderName += getId(orderId, i); // part of a name of order

                    if (i <= getIds(orderId).Count - 2) {
                        orderName += "+";
                    }
                }

                Transform target = _middleAnchor.FindChild(orderName);

                if (getId(orderId, 0) == combined.Id) {
                    isOrderFirst = true;
                }

                if (target && isOrderFirst) {
                    if (combined.IdsMatches(getIds(orderId).ToArray(), 1) ||
                        (getIds(orderId).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(orderId).ToArray()[1]) &&
                         combined.IsEmpty())) {
                        return true;
                    }
                }

                /*********************Order 2 'Scan' ******************/
                orderId = 1;

                if (getId(orderId, 0) == combined.Id) {
                    isOrderSecond = true;
                }

                orderName = getId(orderId, 0) + ":";
                for (int i = 1; i <= getIds(orderId).Count - 1; i++) {
                    orderName += getId(orderId, i);

                    if (i <= getIds(orderId).Count - 2) {
                        orderName += "+";
                    }
                }

                target = _middleAnchor.FindChild(orderName);


                if (target && isOrderSecond) {
                    if (combined.IdsMatches(getIds(orderId).ToArray(), 1) ||
                        (getIds(orderId).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(orderId).ToArray()[1]) &&
                         combined.IsEmpty())) {
                        return true;
                    }
                }

            } else {
                itemChild = dropped.gameObject.GetComponent<HF_ItemChild>();
            }
        } else {
            itemChild = dropped.gameObject.GetComponent<HF_ItemChild>();
        }

        if (itemChild) {
            s = itemChild.Id;
            if (Orders[0] == s || Orders[1] == s) {
                return true;
            }
        }

        return false;
    }

    public override void OnSelectionActive() {
        if (!HF_InteractionController.Instance.IsDragging) {
            return;
        }

        // The dragged object is checked once per hover rather than every frame.
        if (!_checkedForGlowing) {
            _glowingAllowed = IsRightOrders(HF_InteractionController.Instance.Dragging.gameObject);
            _checkedForGlowing = true;
        }

        // Restarts a 0.2 second timer on each call, so the selection is dropped once the calls
        // stop for that long.
        CancelInvoke("OnSelectionLost");
        Invoke("OnSelectionLost", 0.2f);

        if (_glowingAllowed) {
            base.OnSelectionActive();
            if (_psg) {
                _psg.OnSelectionActive();
            }
        }
    }

    public override void OnSelectionLost() {
        // Clears the cache so the next hover checks the dragged object again.
        _checkedForGlowing = false;
        _glowingAllowed = false;

        CancelInvoke("OnSelectionLost");

        base.OnSelectionLost();

        if (_psg) {
            _psg.OnSelectionLost(false, false);
        }
    }

    private bool _isQuitting;

    /// <summary>
    /// Lets OnDestroy skip passenger updates while the application shuts down.
    /// </summary>
    private void OnApplicationQuit() {
        _isQuitting = true;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Cancels the pending OnSelectionLost so it cannot run after destruction.
        CancelInvoke();
        // Passenger updates are skipped on quit or while the whole location is being torn down.
        if (_isQuitting || HF_GameController.Instance.isDestroyingLocation) {
            return;
        }
        if (_psg) {
            _psg.OnSelectionLost(failed, false);
            if (failed) {
                _psg.UpdateEmotion(11);
            } else {
                _psg.UpdateEmotion(51);
            }
        }
    }

    /// <summary>
    /// Returns string.Empty when neither list holds the index.
    /// </summary>
    private string getId(int orderId, int index) {
        if (orderId == 0 && _ids1.Count > index) {
            return _ids1[index];
        }
        if (_ids2.Count > index) {
            return _ids2[index];
        }
        return string.Empty;
    }

    /// <summary>
    /// Order 0 maps to _ids1 and any other index to _ids2; the helpers below use the same mapping.
    /// </summary>
    private List<string> getIds(int orderId) {
        if (orderId == 0) {
            return _ids1;
        }
        return _ids2;
    }

    private void addId(int orderId, string toAdd) {
        if (orderId == 0) {
            _ids1.Add(toAdd);
        } else {
            _ids2.Add(toAdd);
        }
    }

    private void addIds(int orderId, IEnumerable<string> toAdd) {
        if (orderId == 0) {
            _ids1.AddRange(toAdd);
        } else {
            _ids2.AddRange(toAdd);
        }
    }

    private void clearId(int orderId) {
        if (orderId == 0) {
            _ids1.Clear();
        } else {
            _ids2.Clear();
        }
    }
}
