/*
 * Shows what a seated passenger has ordered and tracks that order against a countdown. Start
 * builds up to two order images under the first child, sizes the time budget from the item sums,
 * and starts a coroutine that drains TimeLeft, drives the progress bar and updates the passenger's
 * mood. OnInteraction checks each dropped item against the two slots, and OrderDone pays for it,
 * removes its image and either adds time or settles the whole order. Parsed combined orders live
 * in _ids1 and _ids2, which are written only by FillCloudByOrderInfo and then read by the matching
 * code. When the countdown ends, NoTimeLeft pays what was served without tips; both endings go
 * through LocalDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start reads Orders[0] and Orders[1] whenever Orders is non-empty, so it expects at least two
/// slots, with an empty string meaning an unused slot.
/// </summary>
public class HF_OrderCloud : HF_OrderCloudBase
{
    [SerializeField]
    Transform _middleAnchor;

    /// <summary>
    /// Set by FillCloudByOrderInfo when the slot's order string has the "base:part+part" form;
    /// while either flag is set, dropped HF_Combined objects are checked against the parsed parts.
    /// </summary>
    bool _isFirstCombined;
    bool _isSecondCombined;

    [SerializeField]
    tk2dUIProgressBar _progressBar;
    [SerializeField]
    tk2dClippedSprite _progressBarSprite;

    [SerializeField]
    Transform _doneParticleAnchor;

    HF_Chair _chr;

    /// <summary>
    /// MaxTime is TT + PT, fixed in Start; TimeLeft starts equal to it, drops each frame and is
    /// raised by partial serves, but never above MaxTime.
    /// </summary>
    internal float MaxTime;
    internal float TimeLeft;

    /// <summary>
    /// Tips are paid only from the part of TimeLeft above PT, scaled by TT (see OrderDone), so PT
    /// is a stretch of the countdown that earns no tips.
    /// </summary>
    float TT;
    float PT;

    /// <summary>
    /// Running total of the cost of every order served so far; it is paid out on completion or on
    /// timeout.
    /// </summary>
    int _totalSumOfAllItems;

    HF_Passenger _psg;
    /// <summary>
    /// Set only by NoTimeLeft; OnDestroy reads it to choose the passenger's final emotion.
    /// </summary>
    bool failed;

    /// <summary>
    /// In this level the progress bar is hidden and the countdown coroutine never starts, so the
    /// order cannot time out.
    /// </summary>
    bool isHawaiiFirstLevel
    {
        get
        {
            return HF_GameController.Instance.CurrentLevelName == "Level 1" &&
                   HF_GameController.Instance.CurrentLevelLocation == "HawaiiLocation";
        }
    }

    /// <summary>
    /// For a combined order "A:b+c", the slot's list holds [A, b, c]: the base id first, then the
    /// component ids in order.
    /// </summary>
    List<string> _ids1 = new List<string>();
    List<string> _ids2 = new List<string>();

    void Start()
    {
        if (!_progressBar)
        {
            _progressBar = GetComponentInChildren<tk2dUIProgressBar>();
        }

        _progressBar.gameObject.SetActive(!isHawaiiFirstLevel);

        if (_doneParticleAnchor == null)
        {
            _doneParticleAnchor = transform;
        }

        // Order images are parented to the first child, so their count there is what OrderDone
        // uses to tell whether every order is served.
        _middleAnchor = transform.GetChild(0).transform;

        int needSum = 0;

        if (Orders.Length > 0)
        {
            bool firstIsFilled = false;
            bool secondIsFilled = false;

            string id = Orders[0];

            if (Orders[0].Length > 0)
            {
                FillCloudByOrderInfo(0);
                // Combined orders are summed from index 1, which skips the base id; a plain order
                // is summed as a single id from index 0.
                needSum += id.Contains(":") ?
                    HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(0).ToArray(), 1) :
                    HF_InteractableManager.Instance.GetSumOfAllItemsById(new string[]{ id }, 0);

                firstIsFilled = true;
            }

            if (Orders[1].Length > 0)
            {
                id = Orders[1];
                FillCloudByOrderInfo(1);
                needSum += id.Contains(":") ?
                    HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(1).ToArray(), 1) :
                    HF_InteractableManager.Instance.GetSumOfAllItemsById(new string[] { id }, 0);

                secondIsFilled = true;
            }

            // With only one slot filled, the remaining image is moved to x = 0 so it sits centred
            // instead of keeping its left or right offset.
            if (!firstIsFilled || !secondIsFilled)
            {
                if (_middleAnchor.childCount > 0)
                {
                    Transform tr = _middleAnchor.GetChild(0);
                    tr.localPosition = new Vector3(0f, tr.localPosition.y, tr.localPosition.z);
                }
            }
        }

        if (!_progressBarSprite)
        {
            _progressBarSprite = _progressBar.gameObject.GetComponentInChildren<tk2dClippedSprite>();
        }

        HF_LocationTiming timing = HF_LocationTiming.Instance;

        // Each unit of item sum adds 0.2 to TT and 0.4 to PT before the location multiplier is
        // applied. For example, needSum 5 adds 1 and 2 to the shared bases.
        TT = (HF_Utils.dcsec(timing.SharedTT) + 0.2f * needSum) * timing.TimeMultiplier;
        PT = (HF_Utils.dcsec(timing.SharedPT) + 0.4f * needSum) * timing.TimeMultiplier;

        // Premium and booklet orders have no no-tip stretch (PT = 0), and their whole time comes
        // from the premium duration.
        if (Orders[0].Contains("Premium") || Orders[0] == "booklet")
        {
            PT = 0;
            TT = HF_PremiumItems.Instance.Duration * timing.TimeMultiplier;

            if (HF_GameController.Instance.IsRelaxMode)
            {
                TT *= HF_LocationTiming.Instance.RelaxTimeMultiplier;
            }
        }

        if (HF_GameController.Instance.IsFirstLaunchOfFirstLevel)
        {
            // On the first launch of the first level, int.MaxValue (about 2.1e9 seconds each)
            // makes the countdown effectively endless.
            PT = TT = int.MaxValue;
        }

        MaxTime = TT + PT;
   
        TimeLeft = MaxTime;

        _psg = transform.parent.parent.GetComponentInChildren<HF_Passenger>();

        _chr = transform.parent.parent.GetComponent<HF_Chair>();
        // -1 marks the chair as having an open order; LocalDestroy overwrites it with the level
        // time when the order ends.
        _chr.OrderState = -1f;

        // Paired with the call in LocalDestroy that passes false with the same chair test.
        HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, true);

        // Lerp(0,1,InverseLerp(0,MaxTime,TimeLeft)) reduces to TimeLeft/MaxTime clamped to 0..1,
        // so the bar starts full.
        _progressBar.Value = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0f, MaxTime, TimeLeft));

        if (!isHawaiiFirstLevel)
        {
            UpdateProgressBarColor();
        }

        int waypointIndex = HF_WaypointsController.Instance.CurrentWaypoint;

        // The near sound plays at waypoint 2 for chairs below 27 and at waypoint 3 for chairs
        // above 27; chair 27 always gets the far sound.
        if ((waypointIndex == 2 && _chr.Id < 27) ||
            (waypointIndex == 3 && _chr.Id > 27))
        {
            HF_AudioController.Play("passenger_request");
        }
        else
        {
            HF_AudioController.Play("passenger_request_far");
        }

        if (!isHawaiiFirstLevel)
            StartCoroutine(UpdateOrderCloud());
    }

    /// <summary>
    /// The row is the first digit of ChairID. At the start waypoint no row accepts drops; at the
    /// left waypoint rows 1 and 2 refuse, at the right waypoint rows 3 and 4 refuse, and any other
    /// waypoint accepts every row.
    /// </summary>
    bool IsAvailableRow()
    {
        int rowId = int.Parse(ChairID.ToString().Substring(0, 1));

        switch (HF_WaypointsController.Instance.CurrentWaypoint)
        {
            case (int)WPts.start:
                return false;
            case (int)WPts.left:
                if (rowId == 1 || rowId == 2)
                {
                    return false;
                }
                break;
            case (int)WPts.right:
                if (rowId == 3 || rowId == 4)
                {
                    return false;
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Slot 0 is tried before slot 1 for combined drops. A combined object that matches neither
    /// slot leaves item null and falls through to rejection; it is not rechecked as a plain item.
    /// </summary>
    public override bool OnInteraction(HF_Interactable dropped)
    {
        if (!IsAvailableRow())
        {
            HF_AudioController.Play("gameplay_bad_food");
            return false;
        }

        string id = string.Empty;

        HF_ItemChild item = null;

        if (_isFirstCombined || _isSecondCombined)
        {
            HF_Combined comb = dropped.gameObject.GetComponent<HF_Combined>();

            if (comb)
            {
                id = comb.Id;

                bool isRightOrder1 = false;
                bool isRightOrder2 = false;

                int n = 0;

                // Rebuilds the slot's original order string from its parsed ids, which is the name
                // FillCloudByOrderInfo gave the image. For example, [A, b, c] gives "A:" then "b",
                // "+", "c", so "A:b+c".
                string path1 = getId(n, 0) + ":";
                for (int i = 1; i <= getIds(n).Count - 1; i++)
                {
                    path1 += getId(n, i);
                    if (i <= getIds(n).Count - 2)
                    {
                        path1 += "+";
                    }
                }

                Transform orderObj = _middleAnchor.FindChild(path1);

                if (getId(n, 0) == comb.Id)
                {
                    isRightOrder1 = true;
                }

                if (orderObj && isRightOrder1)
                {
                    // The second test covers an order like "A:", whose split leaves [A, ""]: an
                    // empty HF_Combined with the right base id then counts as a match.
                    if (comb.IdsMatches(getIds(n).ToArray(), 1) ||
                        (getIds(n).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(n).ToArray()[1]) && comb.IsEmpty()))
                    {
                        OnSuccessOrder(dropped);
                        // The rebuilt name is passed so OrderDone can find and remove this slot's
                        // image and take the cost from this slot's ids.
                        OrderDone(orderObj.name, 0);
                        HF_OrdersController.Instance.CombinedDone(comb.ItemType);

                        dropped.Destroy();
                        return true;
                    }
                }

                n = 1;

                if (getId(n, 0) == comb.Id)
                {
                    isRightOrder2 = true;
                }

                string path2 = getId(n, 0) + ":";
                for (int i = 1; i <= getIds(n).Count - 1; i++)
                {
                    path2 += getId(n, i);
                    if (i <= getIds(n).Count - 2)
                    {
                        path2 += "+";
                    }
                }

                orderObj = _middleAnchor.FindChild(path2);
                if (orderObj && isRightOrder2)
                {
                    if (comb.IdsMatches(getIds(n).ToArray(), 1) ||
                        (getIds(n).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(n).ToArray()[1]) && comb.IsEmpty()))
                    {
                        OnSuccessOrder(dropped);
                        OrderDone(orderObj.name, 1);
                        HF_OrdersController.Instance.CombinedDone(comb.ItemType);

                        dropped.Destroy();
                        return true;
                    }
                }
            }
            else
            {
                item = dropped.gameObject.GetComponent<HF_ItemChild>();
            }
        }
        else
        {
            item = dropped.gameObject.GetComponent<HF_ItemChild>();
        }

        if (item)
        {
            id = item.Id;

            // A plain item matches on id alone. OrderDone gets slot 0 either way, which does not
            // matter here because the slot index is only used for ids containing ":".
            if (Orders[0] == id || Orders[1] == id)
            {
                HF_OrdersController.Instance.ItemDone(item.Item.ID);
                OnSuccessOrder(dropped);
                OrderDone(id, 0);
                dropped.Destroy();
                return true;
            }
        }

        HF_AudioController.Play("gameplay_bad_food");
        return false;
    }

    /// <summary>
    /// Shared end of every order, whether it was served, lost to the timer or was a booklet;
    /// Orders[0] must still hold the order here because OrderDone clears slots only after this
    /// call.
    /// </summary>
    void LocalDestroy()
    {
        HF_HUDMapController hud = HF_HUDMapController.Instance;
		if (hud) 
		{
			hud.DeactivateOrder (ChairID);
		}

		// Regular orders always reduce LeftOrders, while booklet and premium orders reduce it only
		// in scenario mode.
		if (!Orders[0].Contains("Premium"))
        {
            if (Orders[0] == "booklet")
            {
                HF_PremiumItems.Instance.BookletsOrdersLost++;

                // A new booklet or premium is requested only once at least half of the level time
                // has passed.
                if (HF_UILevelTimer.Instance.GetTimeDoneInPercents() >= 0.5f)
                {
                    HF_PremiumItems.Instance.GenerateBookletOrPremium(true);
                }

                if (IsScenario)
                {
                    HF_OrdersController.Instance.LeftOrders--;
                    HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
                }
            }
            else
            {
                HF_OrdersController.Instance.LeftOrders--;
                HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
            }
        }
        else
        {
            if (IsScenario)
            {
                HF_OrdersController.Instance.LeftOrders--;
                HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);
            }
        }
        
        _chr.OrderState = HF_UILevelTimer.Instance.GetCurrentTime();

        HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, false);
		// Destroy is deferred to the end of the frame, so the caller (OrderDone or NoTimeLeft)
		// keeps running after this returns.
		Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs once per frame until TimeLeft reaches zero, then ends the order through NoTimeLeft; the
    /// bar value is passed to the passenger as a whole percentage from 0 to 100.
    /// </summary>
    IEnumerator UpdateOrderCloud()
    {
        while (true)
        {
            if (TimeLeft <= 0)
            {
                NoTimeLeft();
                break;
            }

            TimeLeft -= Time.deltaTime;

            _progressBar.Value = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0f, MaxTime, TimeLeft));

            UpdateProgressBarColor();

            if (_psg)
            {
                _psg.UpdateEmotion((int)(_progressBar.Value * 100), false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Picks the bar sprite by remaining percentage: above 75, above 50, above 20, else the last
    /// sprite. For example, 60% gives "progress1". The name check skips SetSprite while the sprite
    /// is unchanged, since this runs every frame.
    /// </summary>
    void UpdateProgressBarColor()
    {
        int time = (int)Mathf.Lerp(0f, 100f, Mathf.InverseLerp(0f, MaxTime, TimeLeft));

        if (time > 75)
        {
            if (_progressBarSprite.CurrentSprite.name == "progress")
            {
                return;
            }

            _progressBarSprite.SetSprite("progress");
        }
        else if (time > 50)
        {
            if (_progressBarSprite.CurrentSprite.name == "progress1")
            {
                return;
            }

            _progressBarSprite.SetSprite("progress1");
        }
        else if (time > 20)
        {
            if (_progressBarSprite.CurrentSprite.name == "progress2")
            {
                return;
            }

            _progressBarSprite.SetSprite("progress2");
        }
        else
        {
            if (_progressBarSprite.CurrentSprite.name == "progress3")
            {
                return;
            }

            _progressBarSprite.SetSprite("progress3");
        }
    }

    /// <summary>
    /// Pays for one served order. The last served image settles the whole cloud with tips; an
    /// earlier one adds bonus time instead.
    /// </summary>
    void OrderDone(string order, int orderNum = 0)
    {
        int streakCount = HF_OrdersController.Instance.CheckStreak();
        // Only streak counts 1 to 3 play a sound; any other value plays nothing.
        switch (streakCount)
        {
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

        if (Application.isPlaying)
        {
            Transform tr = _middleAnchor.FindChild(order);
            if (tr)
            {
                // DestroyImmediate is needed so the image is gone from _middleAnchor before the
                // childCount checks below; a deferred Destroy would still count it in this frame.
                DestroyImmediate(tr.gameObject);
            }
        }

        // Booklets skip cost, tips and time bonus entirely and always end the cloud at once.
        if (order == "booklet")
        {
            HF_PremiumItems.Instance.BookletsOrdersDone++;

            HF_OrdersController.Instance.PassengerServed(-1);
            LocalDestroy();
            ShowDoneParticle();

            return;
        }

        int cost = order.Contains(":") ? HF_InteractableManager.Instance.GetSumOfAllItemsById(getIds(orderNum).ToArray(), 1) :
            HF_InteractableManager.Instance.GetSumOfAllItemsById(new string[]{ order }, 0);

        if (order.Contains("Premium") && !IsScenario)
        {
            // Premium price is looked up with the last character of Orders[0] removed.
            cost = HF_PremiumItems.Instance.GetPremiumPriceById(Orders[0].Substring(0, Orders[0].Length - 1));
            HF_OrdersController.Instance.PremiumDone();
        }
        else
        {
            if (_middleAnchor.childCount <= 0)
            {
                HF_LevelController.Instance.ServCustomers++;
            }
        }

        _totalSumOfAllItems += cost;

        ShowDoneParticle();

        // No images left means every slot is served, so the cloud settles. Worked example: total
        // 10, TT 8, PT 4, TimeLeft 10 gives timeLeft 6 and tips (int)(10*6/8) = 7; TimeLeft 3
        // would give a negative value, clamped to 0.
        if (_middleAnchor.childCount <= 0)
        {
            float timeLeft = TimeLeft - PT;
            int tips = (int)(_totalSumOfAllItems * (timeLeft) / TT);

            if (tips < 0)
                tips = 0;

            string gratuityText = _totalSumOfAllItems.ToString();

            if (tips > 0)
            {
                gratuityText += " + " + tips.ToString();
            }

            HF_LevelController.Instance.Proceeds += _totalSumOfAllItems;
            HF_LevelController.Instance.Gratuity += tips;
            HF_LevelController.Instance.AddPoints(_totalSumOfAllItems + tips, gratuityText, transform.position);

            if (_psg)
            {
                // The passenger id is read from the object name: the text after the first '.',
                // with "(Clone)" removed. For example, "X.3(Clone)" gives 3.
                int passengerId = int.Parse(_psg.name.Split('.')[1].Replace("(Clone)", string.Empty));
                HF_OrdersController.Instance.PassengerServed(passengerId);
            }

            LocalDestroy();
        }
        else
        {
            // A partial serve buys back time in proportion to the converted cost, capped at
            // MaxTime so the bar never goes over full.
            TimeLeft += 12f * HF_Utils.dcsec(cost) * HF_LocationTiming.Instance.BonusTimeMultiplier;

            if (TimeLeft > MaxTime)
            {
                TimeLeft = MaxTime;
            }
        }

        // Every slot equal to the served order is emptied so later drops and glow checks no longer
        // match it. This runs after any LocalDestroy call above, which still needs Orders[0].
        for (int i = 0; i < Orders.Length; i++)
        {
            if (Orders[i] == order)
            {
                Orders[i] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Items already served are still paid, without tips, and the lost customer is counted before
    /// the cloud is removed.
    /// </summary>
    void NoTimeLeft()
    {
        failed = true;
        HF_LevelController.Instance.LostCustomers++;

        if (_totalSumOfAllItems > 0)
        {
            HF_LevelController.Instance.AddPoints(_totalSumOfAllItems, _totalSumOfAllItems.ToString(), transform.position);
            HF_LevelController.Instance.Proceeds += _totalSumOfAllItems;
        }

        LocalDestroy();
    }

    /// <summary>
    /// Creates the on-screen image for one slot, placing slot 0 to the left of centre and slot 1 to
    /// the right, and naming it with the exact order string so it can later be found with
    /// FindChild. If nothing matching is found, no image is made.
    /// </summary>
    void FillCloudByOrderInfo(int orderId)
    {
        string order = Orders[orderId];

        Vector3 offset = new Vector3(HF_Constants.OrderOffset * (orderId <= 0 ? -1 : 1), 0f, 0f);

        if (order.Contains(":"))
        {
            if(orderId == 0)
            {
                _isFirstCombined = true;            
            }
            else if(orderId == 1)
            {
                _isSecondCombined = true;
            }
            

            // Clearing first keeps a rebuild from appending to ids parsed earlier; for example,
            // "A:b+c" becomes [A, b, c].
            clearId(orderId);
            addId(orderId, order.Substring(0, order.IndexOf(":")));
            addIds(orderId, order.Substring(order.IndexOf(":") + 1).Split('+'));

            // The search goes spawner by spawner. A spawner with a MachineCup defers to the
            // machines list, any other spawner offers its own combined prefab if it is active or
            // IsInSafe, and the pots are searched when neither gave a match. The first match
            // builds the image and returns.
            for (int i = 0; i < HF_InteractableManager.Instance.Spawners.Count; i++)
            {
                HF_Spawner spawner = HF_InteractableManager.Instance.Spawners[i];

                GameObject prefab = null;

                HF_Combined combined = null;

                if (spawner.MachineCup != null)
                {
                    List<HF_Machine> machines = HF_InteractableManager.Instance.Machines;

                    for (int j = 0; j < machines.Count; ++j)
                    {
                        if (machines[j].PrefabToSpawn)
                        {
                            HF_Combined comb = machines[j].PrefabToSpawn.GetComponent<HF_Combined>();

                            if (comb && comb.Id == getId(orderId, 0))
                            {
                                prefab = machines[j].PrefabToSpawn;
                                combined = comb;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (spawner.PrefabToSpawn && spawner.PrefabToSpawn.GetComponent<HF_Combined>())
                    {
                        if (spawner.gameObject.activeSelf || spawner.IsInSafe)
                        {
                            combined = spawner.PrefabToSpawn.GetComponent<HF_Combined>();

                            if (combined.Id != getId(orderId, 0))
                            {
                                combined = null;
                            }
                            else
                            {
                                prefab = spawner.PrefabToSpawn;
                            }
                        }
                    }
                }

                if (!prefab && !combined && HF_InteractableManager.Instance.Pots.Count > 0)
                {
                    List<HF_Pot> pots = HF_InteractableManager.Instance.Pots;

                    for (int j = 0; j < pots.Count; ++j)
                    {
                        if (pots[j].PrefabToSpawn)
                        {
                            HF_Combined comb = pots[j].PrefabToSpawn.GetComponent<HF_Combined>();

                            if (comb && comb.Id == getId(orderId, 0))
                            {
                                prefab = pots[j].PrefabToSpawn;
                                combined = comb;
                                break;
                            }
                        }
                    }
                }

                if (combined && prefab)
                {
                    GameObject tempGM = (GameObject)Instantiate(prefab);

                    if (tempGM)
                    {
                        tempGM.transform.parent = _middleAnchor;

                        tempGM.transform.localScale = Vector3.one;

                        // The name must equal the full order string, because OnInteraction,
                        // IsRightOrders and OrderDone find this image by that name.
                        tempGM.name = order;

                        HF_Combined tempComb = tempGM.GetComponent<HF_Combined>();
                        tempGM.transform.localPosition = offset + tempComb.GetOffset(orderId <= 0 ? -1 : 1);

                        // Shows only the ordered components, taken from index 1 of the parsed ids,
                        // on the displayed copy.
                        tempComb.SetComponentsByID(getIds(orderId).ToArray(), 1, true);
                        // The first argument tells the image whether a second slot is in use; the
                        // second tells it whether it is the second slot.
                        tempComb.OnBecameImage(Orders[1].Length > 0, orderId != 0);
                        return;
                    }
                }
            } 
        }
        else
        {
            for (int i = 0; i < HF_InteractableManager.Instance.Items.Count; i++)
            {
                HF_Item tempIt = HF_InteractableManager.Instance.Items[i];
                // Matches on IDIfEnabled, and the shared drag texture is reparented and renamed to
                // the order string, like the combined branch.
                if (order == tempIt.IDIfEnabled)
                {
                    GameObject tempGM = tempIt.GetSharedDragTexture();
                    tempGM.transform.parent = _middleAnchor;
                    tempGM.name = order;
                    HF_ItemChild itemChild = tempGM.GetComponent<HF_ItemChild>();

                    tempGM.transform.localPosition = offset + itemChild.GetOffset(orderId <= 0 ? -1 : 1);
                    itemChild.OnBecameImage(Orders[1].Length > 0, orderId != 0);
                    
                    return;
                }
            }
        }        
    }

    /// <summary>
    /// The effect prefab is loaded from Resources on each call and spawned at the anchor; if it
    /// cannot be loaded, nothing is shown.
    /// </summary>
    void ShowDoneParticle()
    {
        GameObject doneParticle = Resources.Load("FX/OrderDone", typeof(GameObject)) as GameObject;
        if (doneParticle)
        {
            doneParticle = (GameObject)Instantiate(doneParticle, _doneParticleAnchor.position, Quaternion.identity);
            doneParticle = null;
        }
    }

    /// <summary>
    /// Applies the same slot tests as OnInteraction but with no side effects; it only decides
    /// whether the cloud may glow while an item is dragged over it.
    /// </summary>
    bool IsRightOrders(GameObject dropped)
    {
        if (!dropped)
        {
            return false;
        }

        string id = string.Empty;

        HF_ItemChild item = null;

        if (_isFirstCombined || _isSecondCombined)
        {
            HF_Combined comb = dropped.gameObject.GetComponent<HF_Combined>();

            if (comb)
            {
                id = comb.Id;

                bool isRightOrder1 = false;
                bool isRightOrder2 = false;

                int n = 0;

                string path1 = getId(n, 0) + ":";
                for (int i = 1; i <= getIds(n).Count - 1; i++)
                {
                    path1 += getId(n, i);
                    if (i <= getIds(n).Count - 2)
                    {
                        path1 += "+";
                    }
                }

                Transform orderObj = _middleAnchor.FindChild(path1);

                if (getId(n, 0) == comb.Id)
                {
                    isRightOrder1 = true;
                }

                if (orderObj && isRightOrder1)
                {
                    if (comb.IdsMatches(getIds(n).ToArray(), 1) ||
                        (getIds(n).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(n).ToArray()[1]) && comb.IsEmpty()))
                    {
                        return true;
                    }
                }

                n = 1;

                if (getId(n, 0) == comb.Id)
                {
                    isRightOrder2 = true;
                }

                string path2 = getId(n, 0) + ":";
                for (int i = 1; i <= getIds(n).Count - 1; i++)
                {
                    path2 += getId(n, i);
                    if (i <= getIds(n).Count - 2)
                    {
                        path2 += "+";
                    }
                }

                orderObj = _middleAnchor.FindChild(path2);
                if (orderObj && isRightOrder2)
                {
                    if (comb.IdsMatches(getIds(n).ToArray(), 1) ||
                        (getIds(n).ToArray().Length > 0 && string.IsNullOrEmpty(getIds(n).ToArray()[1]) && comb.IsEmpty()))
                    {
                        return true;
                    }
                }
            }
            else
            {
                item = dropped.gameObject.GetComponent<HF_ItemChild>();
            }
        }
        else
        {
            item = dropped.gameObject.GetComponent<HF_ItemChild>();
        }

        if (item)
        {
            id = item.Id;

            if (Orders[0] == id || Orders[1] == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Caches the IsRightOrders result for one hover so the match is not recomputed every call;
    /// OnSelectionLost clears both fields.
    /// </summary>
    bool _glowingAllowed;
    bool _checkedForGlowing;

    /// <summary>
    /// Reacts only while something is dragged. Each call pushes the scheduled OnSelectionLost 0.2 s
    /// further out, so the glow clears about 0.2 s after the calls stop.
    /// </summary>
    public override void OnSelectionActive()
    {
        if (!HF_InteractionController.Instance.IsDragging)
        {
            return;
        }

        if (!_checkedForGlowing)
        {
            _glowingAllowed = IsRightOrders((HF_InteractionController.Instance.Dragging).gameObject);
            _checkedForGlowing = true;
        }

        CancelInvoke("OnSelectionLost");
        Invoke("OnSelectionLost", 0.2f);

        if (_glowingAllowed)
        {
            base.OnSelectionActive();

            if (_psg)
            {
                _psg.OnSelectionActive();
            }
        }
    }

    /// <summary>
    /// Besides the hover reset, this cancels the pending timed call so it cannot fire a second
    /// time.
    /// </summary>
    public override void OnSelectionLost()
    {
        _checkedForGlowing = false;
        _glowingAllowed = false;

        CancelInvoke("OnSelectionLost");

        base.OnSelectionLost();

        if (_psg)
        {
            _psg.OnSelectionLost(false);
        }
    }

    bool _isQuitting;

    void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    /// <summary>
    /// CancelInvoke drops any pending OnSelectionLost. Passenger updates are skipped during app
    /// quit or location teardown, when the passenger may already be going away.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        CancelInvoke();

        if (_isQuitting || HF_GameController.Instance.isDestroyingLocation)
        {
            return;
        }

        if (_psg)
        {
            _psg.OnSelectionLost(failed);

            if (failed)
            {
                // A failed order passes 11 and a served order passes 51 to the passenger.
                _psg.UpdateEmotion(11);
            }
            else
            {
                _psg.UpdateEmotion(51);
            }
        }
    }

    /// <summary>
    /// Returns an empty string when the index is past the end, so lookups on a slot that is not
    /// combined give "" instead of throwing. Any orderId other than 0 reads _ids2.
    /// </summary>
    string getId(int orderId, int index)
    {
        if (orderId == 0)
        {
            if (_ids1.Count > index)
            {
                return _ids1[index];
            }
        }
        else
        {
            if (_ids2.Count > index)
            {
                return _ids2[index];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later changes made by addId and clearId.
    /// </summary>
    List<string> getIds(int orderId)
    {
        if (orderId == 0)
        {
            return _ids1;
        }
        else
        {
            return _ids2;
        }
    }

    void addId(int orderId, string toAdd)
    {
        if (orderId == 0)
        {
            _ids1.Add(toAdd);
        }
        else
        {
            _ids2.Add(toAdd);
        }
    }

    void addIds(int orderId, IEnumerable<string> toAdd)
    {
        if (orderId == 0)
        {
            _ids1.AddRange(toAdd);
        }
        else
        {
            _ids2.AddRange(toAdd);
        }
    }

    void clearId(int orderId)
    {
        if (orderId == 0)
        {
            _ids1.Clear();
        }
        else
        {
            _ids2.Clear();
        }
    }

}
