/*
 * Runs an alarm order bubble over a chair. A whole-second countdown runs first, then a timer
 * drains a progress bar until the player taps the bubble or time runs out. Start reads the
 * countdown range from Orders and the drain length from HF_LocationTiming, and finds the passenger
 * and chair two transform levels up. Tick ends the countdown and shows the progress bar, and that
 * is what lets FixedUpdate start draining TimeLeft. A tap during the countdown, or an empty bar,
 * goes through NoTimeLeft; a tap after the countdown goes through OrderDone, which scores the time
 * left. Both end in LocalDestroy, and OnDestroy then sets the passenger's emotion from the failed
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HF_OrderCloudAlarm : HF_OrderCloudBase
{
    [SerializeField]
    Transform _middleAnchor;

    /// <summary>
    /// Set by FillCloudByOrderInfo when slot 0 or slot 1 holds a combined id, meaning one that
    /// contains a colon.
    /// </summary>
    bool _isFirstCombined ;
    bool _isSecondCombined;

    [SerializeField]
    tk2dUIProgressBar _progressBar;
    [SerializeField]
    tk2dClippedSprite _progressBarSprite;

    [SerializeField]
    Transform _doneParticleAnchor;
    [SerializeField]
    tk2dTextMesh _timeLeftLabel;

    HF_Chair _chr;
    
    /// <summary>
    /// Length of the drain phase in seconds, copied from TT. FixedUpdate counts TimeLeft down from
    /// it, and OrderDone reads TimeLeft to size the bonus.
    /// </summary>
    internal float MaxTime;
    internal float TimeLeft;
    /// <summary>
    /// The drain length is fixed in Start. OrderDone uses it again as the divisor of the bonus.
    /// </summary>
    float TT;
    
    /// <summary>
    /// Whole seconds left in the countdown phase. OnInteraction treats a value above zero as a tap
    /// that came too early.
    /// </summary>
    int _timerLeft;

    HF_Passenger _psg;

    void Start()
    {
        
        if (_doneParticleAnchor == null)
            _doneParticleAnchor = transform;

        _middleAnchor = transform.GetChild(0).transform;

        if (!_timeLeftLabel)
            _timeLeftLabel = GetComponentInChildren<tk2dTextMesh>();

        if (!_progressBar)
            _progressBar = GetComponentInChildren<tk2dUIProgressBar>();

        if (!_progressBarSprite)
            _progressBarSprite = _progressBar.gameObject.GetComponentInChildren<tk2dClippedSprite>();

        _progressBar.gameObject.SetActive(false);
        var lc = HF_LocationTiming.Instance;
        // The drain length is UniqueOrderTiming passed through HF_Utils.dcsec and then scaled by
        // the location's TimeMultiplier.
        TT = lc.TimeMultiplier*HF_Utils.dcsec(lc.UniqueOrderTiming);
        if (HF_GameController.Instance.IsFirstLaunchOfFirstLevel)
        {
            // On the first launch the limit becomes int.MaxValue. A float that large doesn't
            // change when one fixed step is subtracted from it, so the bar stays full and never
            // runs out.
            TT = int.MaxValue;
        }

        MaxTime = TT;
        TimeLeft = MaxTime;
      
        // The passenger and chair are found two levels up, so the bubble has to sit two transforms
        // below the chair object.
        _psg = transform.parent.parent.GetComponentInChildren<HF_Passenger>();

        _chr = transform.parent.parent.GetComponent<HF_Chair>();
        // OrderState is -1 while this bubble lives; LocalDestroy overwrites it with the current
        // level time.
        _chr.OrderState = -1;

        SpriteOfState1.SetActive(true);
        SpriteOfState2.SetActive(false);

        
        if (Orders.Length > 0)
        {
            // Random.Range with int arguments excludes its upper bound, so Orders {"5","9"} gives
            // a countdown of 5 to 8 seconds.
            _timerLeft = (UnityEngine.Random.Range(int.Parse(Orders[0]), int.Parse(Orders[1])));
            InvokeRepeating("Tick", 1f, 1f);
            _psg.UpdateEmotion(210, true);
            // The increment cancels the decrement in the Tick call just below, so the label shows
            // the drawn value at once. For example, 7 becomes 8, Tick brings it back to 7, and the
            // repeating Tick lowers it once a second after that.
            _timerLeft++;
            Tick();
        }

        // InverseLerp clamps to 0..1, so the bar value is the fraction of MaxTime that remains;
        // here the bar starts full.
        _progressBar.Value = Mathf.Lerp(0, 1, Mathf.InverseLerp(0, MaxTime, TimeLeft));
        UpdateProgressBarColor();

        _timeLeftLabel.text = _timerLeft.ToString();

        int waypoint = HF_WaypointsController.Instance.CurrentWaypoint;

        // Near means waypoint 2 with a chair Id below 27, or waypoint 3 with an Id above 27. Id
        // 27, and every other waypoint, counts as far. Tick and FixedUpdate repeat this test to
        // pick the sound variant.
        if (waypoint == 2 && _chr.Id < 27 || waypoint == 3 && _chr.Id > 27)
        {
            far = false;
        }
        else
        {
            far = true;
        }


        if (far)
        {
            HF_AudioController.Play("passenger_request_far");
            HF_AudioController.Play("passenger_sleep_far");
        }
        else
        {
            HF_AudioController.Play("passenger_request");
            HF_AudioController.Play("passenger_sleep");
        }
    }

    /// <summary>
    /// The row is the first decimal digit of ChairID, so 34 is row 3. Waypoint 0 rejects every row,
    /// waypoint 1 rejects rows 1 and 2, and waypoint 2 rejects rows 3 and 4. Any other waypoint
    /// accepts all rows.
    /// </summary>
    bool IsAvailableRow()
    {
        int row = int.Parse(ChairID.ToString().Substring(0, 1));

       

        switch (HF_WaypointsController.Instance.CurrentWaypoint)
        {
            //DECK   
            case 0: return false;
            //MIDDLE
            //tnp filter for middle left rows
            case 1:
                if (row == 1 || row == 2)
                {
                    return false;
                }
                break;

            //DEAK
            case 2:
                //tnp filter for serves left rows
                if (row == 3 || row == 4)
                {
                    return false;
                }
                break;
                
            default:
                break;
        }

        return true;
    }
    public override void OnInteraction()
    {
        // While a tutorial exists, taps are ignored unless it is on its alarm step.
        if (HF_Tutorial.Instance != null)
        {
            if (!HF_Tutorial.Instance.IsAlarmTutorial())
                return;
        }

        HF_AudioController.Play("sleeping_passenger_alarm");

        // A tap before the countdown reaches zero loses the customer. Only a tap during the drain
        // phase counts as served.
        if (_timerLeft > 0)
        {
            HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, true);
            NoTimeLeft();
        }
        else
        {
            FireOnClick();

            if (HF_Tutorial.Instance != null)
            {
                HF_Tutorial.Instance.EndIfAlarm();
            }


            OrderDone();
        }
    }

    /// <summary>
    /// The alarm bubble accepts no dropped item, so every drop is refused.
    /// </summary>
    public override bool OnInteraction(HF_Interactable dropped)
    {
        return false;
    }

    /// <summary>
    /// This is the shared exit for both success and failure. It stops the looping sleep sound,
    /// clears the HUD map marker and lowers the remaining-orders count shown in the UI. It then
    /// stamps the chair's OrderState with the level time and destroys the bubble, which runs
    /// OnDestroy.
    /// </summary>
    void LocalDestroy()
    {
        

        if(sleepingSound!=null)
        {
            sleepingSound.Stop();
        }

        HF_HUDMapController hudMap = HF_HUDMapController.Instance;
        if (hudMap)
            hudMap.DeactivateOrder(ChairID);
        HF_OrdersController.Instance.LeftOrders--;
        HF_UIController.Instance.UpdateOrdersLeft(HF_OrdersController.Instance.LeftOrders);

        _chr.OrderState = HF_UILevelTimer.Instance.GetCurrentTime();
        HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, false);

        Destroy(gameObject);
    }

    void Tick()
    {
        // Each call lowers the countdown by one and refreshes the label. At zero the bubble
        // switches to its second sprite and shows the progress bar, which starts the drain in
        // FixedUpdate.
        _timerLeft--;
        _timeLeftLabel.text = _timerLeft.ToString();

        if (_timerLeft <= 0)
        {
            // Cancelling the repeat first makes the switch below run only once.
            CancelInvoke("Tick");
            HF_HUDMapController hudMap = HF_HUDMapController.Instance;
            if (hudMap)
                hudMap.ActivateOrder(ChairID);
            HF_OrdersController.Instance.UpdateActiveOrders(_chr.Id < 29, true);
            SpriteOfState1.SetActive(false);
            SpriteOfState2.SetActive(true);
            _progressBar.gameObject.SetActive(true);

            int waypoint = HF_WaypointsController.Instance.CurrentWaypoint;

            // Any earlier loop is stopped before a new one starts, so only one sleep sound plays.
            // Near chairs get the plain clip and far chairs the _far clip.
            if (waypoint == 2 && _chr.Id< 27 || waypoint == 3 && _chr.Id>27)
            {
                if (sleepingSound != null)
                {
                    sleepingSound.Stop();
                }
                sleepingSound = HF_AudioController.Play("passenger_sleep", true);
                
            }
            else
            {
                if (sleepingSound != null)
                {
                    sleepingSound.Stop();
                }

                sleepingSound = HF_AudioController.Play("passenger_sleep_far", true);
            }
        }
    }

    void Update()
    {
        // Between alpha 0.2 and 0.8 the label keeps whatever state it had, so it doesn't flicker
        // during a fade. colorLerpResult is written by the fade in the base class's LateUpdate.
        if (colorLerpResult.a < 0.2f)
        {

            _timeLeftLabel.renderer.enabled = false;
        }
        else if (colorLerpResult.a > 0.8f)
        {

            _timeLeftLabel.renderer.enabled = true;
        }
        
    }

    /// <summary>
    /// Holds the near/far result from the last check; FixedUpdate compares against it to detect a
    /// change.
    /// </summary>
    bool far;
    /// <summary>
    /// Set once by NoTimeLeft. OnDestroy reads it to choose the passenger's reaction.
    /// </summary>
    bool failed;
    
    void FixedUpdate()
    {

        // The progress bar is shown only after Tick ends the countdown, so the drain waits until
        // then.
        if (!_progressBar.gameObject.activeSelf) return;
        
        // The check comes before the decrement, so the failure fires on the step after TimeLeft
        // reaches zero.
        if (TimeLeft <= 0)
        {
            NoTimeLeft();
            return;
        }

        TimeLeft -= Time.fixedDeltaTime;

        _progressBar.Value = Mathf.Lerp(0, 1, Mathf.InverseLerp(0, MaxTime, TimeLeft));
        UpdateProgressBarColor();

        int waypoint = HF_WaypointsController.Instance.CurrentWaypoint;

        bool isFar;
        if (waypoint == 2 &&  _chr.Id< 27 || waypoint == 3 && _chr.Id >27)
        {
            isFar = false;
        }
        else
        {
            isFar = true;
        }

        // The looping sound is swapped only when the near/far result changes, not on every fixed
        // step.
        if (isFar == far)
        {
            return;
        }
        else
        {
            far = isFar;
        }

        if (far)
        {
            if (sleepingSound != null)
            {
                sleepingSound.Stop();
            }
            sleepingSound = HF_AudioController.Play("passenger_sleep_far", true);
        }
        else
        {
            if (sleepingSound != null)
            {
                sleepingSound.Stop();
            }

            sleepingSound=HF_AudioController.Play("passenger_sleep", true);
        }
    }

    private AudioSource sleepingSound;

    void UpdateProgressBarColor()
    {
        // This is the percent of time left, truncated. MaxTime 20 and TimeLeft 12 give 60, which
        // picks progress1. Above 75 picks progress, above 50 progress1, above 20 progress2, and
        // anything lower progress3.
        int p = ((int)Mathf.Lerp(0, 100, Mathf.InverseLerp(0, MaxTime, TimeLeft)));
        if (p >75)
        {
            // Returning when the name already matches keeps SetSprite from being called on every
            // fixed step.
            if (_progressBarSprite.CurrentSprite.name == "progress")
                return;
            _progressBarSprite.SetSprite("progress");
        }
        else if (p > 50)
        {
            if (_progressBarSprite.CurrentSprite.name == "progress1")
                return;
            _progressBarSprite.SetSprite("progress1");
        }
        else if (p > 20)
        {
            if (_progressBarSprite.CurrentSprite.name == "progress2")
                return;
            _progressBarSprite.SetSprite("progress2");
        }
        else
        {
            if (_progressBarSprite.CurrentSprite.name == "progress3")
                return;
            _progressBarSprite.SetSprite("progress3");
        }
    }

    void OrderDone()
    {
        HF_LevelController.Instance.ServCustomers++;

        GameObject effect = Resources.Load("FX/OrderAlarmDone", typeof(GameObject)) as GameObject;

        if (effect)
        {
            Instantiate(effect, _doneParticleAnchor.position, Quaternion.identity);
        }

        var timing = HF_LocationTiming.Instance;
        // Base points come from AlarmMultiplier, or from the AlarmPoints constant when no timing
        // object exists.
        int val = (timing != null) ? (int)timing.AlarmMultiplier : HF_Constants.AlarmPoints;
        var leftTime = TimeLeft;
        // The bonus is the base points scaled by the share of drain time left, then truncated. For
        // example, 10 points with 6 of 20 seconds left give 3, shown as "10 + 3".
        var extraTime = (int)((val * leftTime / TT));
        // A slightly negative TimeLeft would give a negative bonus, so the bonus is floored at
        // zero.
        if (extraTime < 0) extraTime = 0;
        string pointsSource = val.ToString();
        if (extraTime > 0) pointsSource = pointsSource + " + " + extraTime.ToString();
        HF_LevelController.Instance.Proceeds += val;
        HF_LevelController.Instance.Gratuity += extraTime;
        HF_LevelController.Instance.AddPoints(val + extraTime, pointsSource, transform.position);

        // The passenger id is the text after the first dot in the passenger object's name, with
        // "(Clone)" removed, so "Passenger.12(Clone)" yields 12. A name with no dot, or with no
        // number after it, throws here.
        int passengerId = int.Parse(_psg.name.Split(new[] { '.' })[1].Replace("(Clone)", string.Empty));

        HF_OrdersController.Instance.PassengerServed(passengerId);

        // Every achievement entry with the TwentyFiveAlarmOrders ID gains one step of progress.
        foreach (var item in HF_AchievementsController.Instance.achievements)
        {
            if (item.ID == HF_AchievementsController.AchievementIDs.TwentyFiveAlarmOrders)
                item.Progress++;
        }

        LocalDestroy();
    }

    void NoTimeLeft()
    {
        // Several fixed steps can run before the destroy takes effect; the bubble is lost once.
        if (failed) return;
        failed = true;
        HF_LevelController.Instance.LostCustomers++;
        LocalDestroy();
    }

    /// <summary>
    /// Builds the picture for order slot orderId inside the middle anchor. Slot 0 sits at minus
    /// OrderOffset on x; other slots sit at plus OrderOffset.
    /// </summary>
    void FillCloudByOrderInfo(int orderId)
    {
        string id = Orders[orderId];

        Vector3 pos = new Vector3(HF_Constants.OrderOffset * ((orderId <= 0) ? -1 : 1), 0, 0);

        // A colon marks a combined order. "A:B+C" stores A, B and C in the slot's id list, and A
        // is then matched against HF_Combined Ids below.
        if (id.Contains(":"))
        {
            if (orderId == 0)
                _isFirstCombined = true;

            else if (orderId == 1)
                _isSecondCombined = true;

            clearId(orderId);
            addId(orderId, id.Substring(0, id.IndexOf(":")));
            addIds(orderId, id.Substring(id.IndexOf(":") + 1).Split(new[] { '+' }));
            

            // Each spawner is tried in turn, and the loop stops at the first one that yields both
            // a prefab and a matching HF_Combined. Pots are searched only when the spawner itself
            // found nothing.
            for (int i = 0; i < HF_InteractableManager.Instance.Spawners.Count; i++)
            {
                HF_Spawner spawner = HF_InteractableManager.Instance.Spawners[i];
                GameObject prefab = null;
                HF_Combined comb = null;

                //We have 2 mode of machine: one, which has MachineCup - don't care about active state there
                if (spawner.MachineCup != null)
                {
                    List<HF_Machine> machines = HF_InteractableManager.Instance.Machines;

                    for (int j = 0; j < machines.Count; j++)
                    {
                        if (machines[j].PrefabToSpawn)
                        {
                            HF_Combined combined = machines[j].PrefabToSpawn.GetComponent<HF_Combined>();

                            if (combined && combined.Id == getId(orderId, 0))
                            {
                                prefab = machines[j].PrefabToSpawn;
                                comb = combined;
                                break;
                            }
                        }
                    }
                }
                else if (spawner.PrefabToSpawn && spawner.PrefabToSpawn.GetComponent<HF_Combined>())
                {
                    // A spawner without a MachineCup counts only when it is active or in the safe.
                    if (spawner.gameObject.activeSelf || spawner.IsInSafe)
                    {
                        comb = spawner.PrefabToSpawn.GetComponent<HF_Combined>();
                        if (comb.Id != getId(orderId, 0))
                        {
                            comb = null;
                        }
                        else
                        {
                            prefab = spawner.PrefabToSpawn;
                        }
                    }
                }

                if (!prefab && !comb && HF_InteractableManager.Instance.Pots.Count > 0)
                {
                    var pots = HF_InteractableManager.Instance.Pots;

                    for (int j = 0; j < pots.Count; j++)
                    {
                        if (pots[j].PrefabToSpawn)
                        {
                            HF_Combined combined = pots[j].PrefabToSpawn.GetComponent<HF_Combined>();

                            if (combined && combined.Id == getId(orderId, 0))
                            {
                                prefab = pots[j].PrefabToSpawn;
                                comb = combined;
                                break;
                            }
                        }
                    }
                }

                if (comb && prefab)
                {
                    GameObject toAdd = (GameObject)Instantiate(prefab);

                    if (toAdd)
                    {
                        toAdd.transform.parent = _middleAnchor;
                        toAdd.transform.localPosition = pos;
                        toAdd.transform.localScale = Vector3.one;
                        toAdd.name = id;
                        HF_Combined combComp = toAdd.GetComponent<HF_Combined>();
                        // SetComponentsByID gets the slot's full id list, base id first.
                        combComp.SetComponentsByID(getIds(orderId).ToArray(), 1, true);
                        combComp.OnBecameImage(false, true);
                        break;
                    }
                }
            }
        }
        else
        {
            // A plain id is matched against each item's IDIfEnabled. The first match has its
            // shared drag texture moved under the middle anchor and renamed to the id.
            for (int i = 0; i < HF_InteractableManager.Instance.Items.Count; i++)
            {
                HF_Item item = HF_InteractableManager.Instance.Items[i];

                if (id == item.IDIfEnabled)
                {
                    GameObject obj = item.GetSharedDragTexture();

                    obj.transform.parent = _middleAnchor;
                    obj.transform.localPosition = pos;
                    obj.name = id;
                    HF_ItemChild it = obj.GetComponent<HF_ItemChild>();
                    it.OnBecameImage(false, true);
                    break;
                }
            }
        }
    }

    public override void OnSelectionActive()
    {
        
    }

    public override void OnSelectionLost()
    {
        
    }
    
    bool _isQuitting;
    void OnApplicationQuit()
    {
        _isQuitting = true;
    }
    protected override void OnDestroy()
    {
        // Stops a countdown that is still repeating.
        CancelInvoke();
        base.OnDestroy();
        // On quit, or while a location is torn down, the passenger is left alone.
        if (_isQuitting||HF_GameController.Instance.isDestroyingLocation) return;
        if (_psg)
        {


            // The failed flag from NoTimeLeft chooses the passenger's emotion: 11 when set, 80
            // otherwise.
            _psg.OnSelectionLost(failed, true);

            if (failed)
            {
                _psg.UpdateEmotion(11, false);
            }
            else
            { _psg.UpdateEmotion(80, false);
            }
            
        }
    }

    /// <summary>
    /// Parsed ids for slot 0 and for every other slot, filled by FillCloudByOrderInfo.
    /// </summary>
    private readonly List<string> _ids1 = new List<string>();
    private readonly List<string> _ids2 = new List<string>();
    /// <summary>
    /// Slot 0 reads _ids1 and any other slot reads _ids2. An index past the available entries
    /// yields string.Empty instead of throwing.
    /// </summary>
    string getId(int orderId, int index){
        if(orderId == 0 && _ids1.Count > index){
            return _ids1[index];
        }
        if(_ids2.Count > index){
            return _ids2[index];
        }
        return string.Empty;
    }
    List<string> getIds(int orderId){
        if(orderId == 0){
            return _ids1;
        }
        return _ids2;
    }
    void addId(int orderId, string toAdd){
        if(orderId == 0){
            _ids1.Add(toAdd);
            return;
        }
        _ids2.Add(toAdd);
    }
    void addIds(int orderId, IEnumerable<string> toAdd){
        if(orderId == 0){
            _ids1.AddRange(toAdd);
            return;
        }
        _ids2.AddRange(toAdd);
    }
    void clearId(int orderId){
        if(orderId == 0){
            _ids1.Clear();
            return;
        }
        _ids2.Clear();
    }

    /// <summary>
    /// Shown during the countdown; Tick swaps it for SpriteOfState2 when the drain starts.
    /// </summary>
    [SerializeField]
    GameObject SpriteOfState1;
    [SerializeField]
    GameObject SpriteOfState2;
}
