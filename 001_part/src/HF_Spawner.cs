/*
 * Spawns a prefab onto a set of spawn points when clicked, either at once or after a cooking
 * delay, and tracks a finite or infinite stock of charges shown as sprite objects. Points, their
 * filled flags and the count of pending cooking spawns are read from SpawnPointsDonor, so several
 * spawners can share one set of points. OnInteraction routes a click to machine cups, a pot or
 * TryToSpawn. TryToSpawn either calls Spawn directly or reserves a point and schedules
 * CookingSpawn, which later creates the object and marks the point filled. ClearSpawnPointFill
 * frees a point again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HF_Utilities;
using System;

public class HF_Spawner : HF_Interactable
{
    /// <summary>
    /// Size of the spawn point arrays before they are set; Start may replace both arrays.
    /// </summary>
    private const int DefaultSpawnPointsLength = 3;

    [SerializeField]
    private GameObject FailParticle;
    [SerializeField]
    private Vector3 FailParticleOffset = new Vector3(0, 0, -1000);

    /// <summary>
    /// Kept active only while no point in the donor's SpawnPointsFilled is set; see
    /// OnHiddenObjectsUpdate.
    /// </summary>
    public GameObject DisableWhenNotEmpty;
    public HF_Pot Pot;
    /// <summary>
    /// When set, clicks go to this cup and to SecondMachineCup instead of spawning here, and Spawn
    /// and CookingSpawn instantiate nothing.
    /// </summary>
    public HF_MachineCup MachineCup;
	public HF_MachineCup SecondMachineCup;
    /// <summary>
    /// Start assigns the last entry that is active in the hierarchy to MachineCup, overriding the
    /// inspector value; secondCups does the same for SecondMachineCup.
    /// </summary>
    [SerializeField]
    private HF_MachineCup[] cups;
    [SerializeField]
    private HF_MachineCup[] secondCups;

    /// <summary>
    /// Spawn point position
    /// </summary>
    public HF_3dPoint[] SpawnPoints = new HF_3dPoint[DefaultSpawnPointsLength];
        /// <summary>
        /// Filled state of each spawn point
        /// </summary>
    public bool[] SpawnPointsFilled = new bool[DefaultSpawnPointsLength];

    /// <summary>
    /// Returned by ID; Start skips the autospawn when the current level's ToHide list contains it.
    /// </summary>
    public string Id;

    public GameObject PrefabToSpawn;
    /// <summary>
    /// Spawn point object for given spawner in machines
    /// </summary>
    public GameObject FirstMachineSpawn;
    public GameObject SecondMachineSpawn;

    /// <summary>
    /// After clicked on spawner - wait some seconds before spawn object
    /// if timer = 0 - object will be spawned instantly
    /// </summary>
    public float WaitTimer;

    /// <summary>
    /// One object per charge: the first _lastChild entries are active, ReduceCharge hides the last
    /// active one, and the refill methods activate them again from index 0.
    /// </summary>
    public List<GameObject> Sprites;

    public AudioClip OnSpawnSound;
    public AudioClip CookingSound;
    public AudioClip OnInteractionSound;

    /// <summary>
    /// Above 0, shaking stops this many seconds after a timed spawn begins; below 0, it stops when
    /// CookingSpawn creates the object.
    /// </summary>
    [SerializeField]
    private float EndVibrateTime = -1f;

    public GameObject[] ObjectsToHide;

    /// <summary>
    /// A safe spawner always uses point 0, which Start moves to the Premiums position, and skips
    /// the filled flags.
    /// </summary>
    public bool IsInSafe = false;
    [SerializeField]
    private bool _scaleAllChilds = false;
    public override string ID { get { return Id; } }

    /// <summary>
    /// When true, charges are not consumed by spawning, so a single charge from Start keeps the
    /// spawner usable, and cups receive null instead of this spawner.
    /// </summary>
    [SerializeField]
    private bool _infinite = true;

    /// <summary>
    /// Read through IsRefillAll; when true, Refill restores charges one by one with a short pause
    /// instead of all at once.
    /// </summary>
    [SerializeField]
    private bool _oneAtTime = true;

    public bool IsRefillAll() { return _oneAtTime; }
    /// <summary>
    /// Number of sprites at Start; Refresh restores a finite spawner to this count.
    /// </summary>
    private int _maxChargeCount = 0;

    /// <summary>
    /// Current charge count, from 0 up to Sprites.Count; 0 makes TryToSpawn, charged Spawn calls
    /// and cup clicks on a finite spawner fail.
    /// </summary>
    private int _lastChild = 0;

    public bool cookingSoundLoop = true;
    /// <summary>
    /// Makes GetMinFreeSpawnPoint search from the highest index down.
    /// </summary>
    public bool StartFillingFromLast = false;

    /// <summary>
    /// Spawner whose SpawnPoints, SpawnPointsFilled and reservedCount this one uses; Start falls
    /// back to the first active entry of SpawnPointsDonors, or to this spawner when that list is
    /// empty.
    /// </summary>
    public HF_Spawner SpawnPointsDonor;
    public List<HF_Spawner> SpawnPointsDonors;

    /// <summary>
    /// Copied to the vibrator in Start; 0 turns off shaking in TryToSpawn.
    /// </summary>
    [SerializeField]
    private float vibration = 1;
    private bool _isRefilling;

    /// <summary>
    /// Number of timed spawns started on this donor's points but not yet created; raised in
    /// TryToSpawn and lowered in CookingSpawn.
    /// </summary>
    [HideInInspector]
    public int reservedCount = 0;

    /// <summary>
    /// Handle returned by HF_AudioController.Play for the cooking sound, used to stop that
    /// instance; -1 when none is playing.
    /// </summary>
    private int _audio = -1;
    /// <summary>
    /// Point picked for the current timed spawn; UpdateCoordsHelper and CookingSpawn index the
    /// donor's SpawnPoints with it.
    /// </summary>
    private int cookingSpawnPoint = -1;

    void Start()
    {
        if (FailParticle == null)
            FailParticle = Resources.Load("FX/FailParticle", typeof(GameObject)) as GameObject;

        // A finite spawner starts full; an infinite one starts with a single charge.
        _maxChargeCount = _lastChild = Sprites.Count;
        if (_infinite)
            _lastChild = 1;

        if (!PrefabToSpawn && HF_Debug.IsAllowed)
            Debug.LogWarning(this.gameObject.name + ": not setted PrefabToSpawn");

        #region Spawn points donors

        if (!SpawnPointsDonor)
        {
            if (SpawnPointsDonors == null || SpawnPointsDonors.Count <= 0)
                SpawnPointsDonor = this;
            else
            {
                // Find returns the first donor whose own object is active, regardless of its
                // parents.
                SpawnPointsDonor = SpawnPointsDonors.Find(fs => { return fs.gameObject.activeSelf; });
            }
        }

        #endregion

        if (PrefabToSpawn)
        {
            // A prefab whose HF_Combined is marked Autospawn is placed once here, using a charge;
            // without a level controller it is always placed. This runs before the safe and cup
            // setup below, so it sees the serialized spawn points and MachineCup.
            var cmp = PrefabToSpawn.GetComponent<HF_Combined>();
            if (cmp && cmp.Autospawn)
                if (HF_LevelController.Instance)
                {
                    if (!HF_LevelController.Instance.Level.ToHide.Contains(Id))
                        Spawn(PrefabToSpawn, -1, true);
                }
                else
                    Spawn(PrefabToSpawn, -1, true);
        }
           

        // A safe spawner without a cup gets one point at the Premiums position and no filled
        // flags; the spawn and clear paths use index 0 and skip the flags for it.
        if (IsInSafe && MachineCup == null)
        {
            SpawnPoints = new HF_3dPoint[1];
            SpawnPoints[0] = new HF_3dPoint();
            SpawnPoints[0].Position = HF_InteractableManager.Instance.Premiums.position;
            SpawnPointsFilled = null;
        }

        // Each active cup overwrites the previous one, so the last active entry wins.
        if (cups.Length > 0)
            foreach (var item in cups)
                if (item.gameObject.activeInHierarchy)
                    MachineCup = item;

                if (secondCups.Length > 0) {
						foreach (var item in secondCups)
								if (item.gameObject.activeInHierarchy)
										SecondMachineCup = item;
				}

        // With a cup the flags are rebuilt as a new all-false array matching SpawnPoints.
        if (MachineCup != null)
            SpawnPointsFilled = new bool[SpawnPoints.Length];

        vibrator.vibration = vibration;

        if (!IsInSafe)
            OnHiddenObjectsUpdate();
    }

    void OnDestroy()
    {
        // Pending Invoke calls such as CookingSpawn or EndVibrate and the refill coroutine are
        // cancelled so none runs on a destroyed spawner.
        StopAllCoroutines();
        CancelInvoke();

        base.OnDestroy();
    }

    /// <summary>
    /// Gradual refill runs only when one-at-a-time is set and at least two charges are missing;
    /// otherwise Refresh restores all at once. The gradual path is skipped on an inactive object,
    /// since Unity cannot start coroutines there.
    /// </summary>
    public void Refill()
    {
        if (IsRefillAll() && _lastChild < Sprites.Count - 1)
        {
            _isRefilling = true;

            if (gameObject.activeInHierarchy)
                StartCoroutine(StartRefilling());   
        }
        else
            Refresh();
    }

    /// <summary>
    /// Adds one charge every 0.15 s until the count reaches Sprites.Count. Example: 5 sprites and 1
    /// charge give step 4, activating sprites up to indexes 1, 2, 3 and 4 in turn. Each loop
    /// schedules another OnRefillingEnd one second ahead.
    /// </summary>
    private IEnumerator StartRefilling()
    {
        int step = Sprites.Count - _lastChild;

        for (int i = 0; i < step; i++)
        {
            RefillOneElement();

            yield return new WaitForSeconds(0.15f);

            Invoke("OnRefillingEnd", 1.0f);
        }
    }

    private void OnRefillingEnd()
    {
        _isRefilling = false;
    }

    /// <summary>
    /// Raises the charge count by one, capped at Sprites.Count, and reactivates every sprite below
    /// the new count.
    /// </summary>
    private void RefillOneElement()
    {
        _lastChild++;
        if (_lastChild > Sprites.Count)
            _lastChild = Sprites.Count;

        for (int i = 0; i < _lastChild; i++)
            Sprites[i].SetActive(true);
    }

    /// <summary>
    /// A finite spawner is reset to its starting charge count; an infinite one keeps its current
    /// count and only those sprites are reactivated.
    /// </summary>
    public void Refresh()
    {
        if (!_infinite)
            _lastChild = _maxChargeCount;

        for (int i = 0; i < _lastChild; i++)
            Sprites[i].SetActive(true);            
    }

    /// <summary>
    /// Clicks are ignored while a timed spawn is cooking or the spawner's animation plays. A
    /// machine cup takes the click and nothing is spawned here; a safe spawner first clears the
    /// Premiums children and hides the safe; then a set Pot is applied, else TryToSpawn runs.
    /// </summary>
    public override void OnInteraction()
    {
        FireOnClick();

        var anim = GetComponent<HF_Animations>();
        if (inProgress || (anim && anim.isPlaying))
            return;

        // The click animation plays only when there is a charge and a free point.
        if (_lastChild != 0 && anim != null && !anim.dontPlayWithInteractable && GetMinFreeSpawnPoint() != -1 && !anim.isPlaying)
            anim.Play();

        if (MachineCup)
        {
            if (!_infinite && _lastChild == 0)
                return;
                        
            // The second cup gets -1 unless both cups are free, in which case it waits
            // DelayBeforeSecondCup.
            float delay = -1;

            if (!MachineCup.IsFree)
            {
            }
            else if (MachineCup.IsFree && SecondMachineCup && SecondMachineCup.IsFree)
            {
                delay = HF_Constants.DelayBeforeSecondCup;
            }

            // This spawner is passed only when its charges are finite.
            MachineCup.TryToSpawn(_infinite ? null : this, -1);

            if (SecondMachineCup)
                SecondMachineCup.TryToSpawn(_infinite ? null : this, delay);

            return;
        }
        else if (IsInSafe)
        {
            HF_AudioController.Play("refill_food");

            // Delete premium spawned object
            Transform premiums = HF_InteractableManager.Instance.Premiums;
            // Destroy takes effect at the end of the frame, so a Spawn in the same frame can still
            // find the old premium under Premiums.
            for (int i = 0; i < premiums.childCount; i++)
            {
                Destroy(premiums.GetChild(i).gameObject);
            }
            HF_Safe.Instance.Hide();
        }

        if (Pot != null)
            Pot.SuccessApply();
        else
            TryToSpawn();
    }
    HF_Vibrator _vibrator;
    /// <summary>
    /// Created on first use: the HF_Vibrator is fetched from or added to this object.
    /// </summary>
    HF_Vibrator vibrator {
        get {
            if (_vibrator == null)
                _vibrator = HF_Utils.GetOrAddComponent<HF_Vibrator>(gameObject);

            return _vibrator;
        }
    }

    void DoVibrate()
    {
        if (vibrator != null)
            vibrator.isPlaying = true;
    }

    void EndVibrate()
    {
        if (vibrator != null)
            vibrator.isPlaying = false;
    }

    /// <summary>
    /// With a non-zero WaitTimer this starts a timed spawn: it checks charges and a free point,
    /// starts shaking, places a coords helper at the point, reserves the point, takes a charge and
    /// schedules CookingSpawn after WaitTimer seconds. With WaitTimer 0 it calls Spawn at once.
    /// </summary>
    public void TryToSpawn()
    {
        if (WaitTimer != 0)
        {
            int i = -1;
            if (IsInSafe)
                i = 0;
            else
                i = GetMinFreeSpawnPoint();

            // Empty stock is reported with sound, fail callback and particle before the free-point
            // check, so an empty spawner gives feedback even when all points are full.
            if (_lastChild == 0)
            {
                HF_AudioController.Play("out_of_charges_sound");
                OnFailInteraction();

                if (FailParticle)
                {
                    Instantiate(FailParticle, transform.position + FailParticleOffset, Quaternion.identity);
                    System.GC.Collect();
                }

                return;
            }

            // All points are full or held back, so the click does nothing.
            if (i < 0)
                return;

            this.cookingSpawnPoint = i;

            if (vibration != 0)
            {
                DoVibrate();

                // With EndVibrateTime below 0 the shaking is stopped in CookingSpawn instead.
                if (EndVibrateTime > 0)
                    Invoke("EndVibrate", EndVibrateTime);
            }

            // A cooked object still on the old helper is handed to the manager before the helper
            // goes.
            if (coordsHelper != null)
            {
                while (coordsHelper.transform.childCount > 0)
                    coordsHelper.transform.GetChild(0).parent = HF_InteractableManager.Instance.transform;
                DestroyImmediate(coordsHelper);
            }

            // A spawner in the cart gets no helper, so CookingSpawn parents its object to the
            // manager.
            if (!HF_InteractableManager.Instance.IsInCart(this)) {
		coordsHelper = new GameObject ("Coords Helper");
		coordsHelper.transform.parent = transform;
		coordsHelper.transform.localPosition = Vector3.zero;
		coordsHelper.transform.localScale = Vector3.one;
		coordsHelper.transform.position = SpawnPointsDonor.SpawnPoints [cookingSpawnPoint].Position;
		// The helper is positioned again 0.15 s later from the same point's current position.
		Invoke ("UpdateCoordsHelper", 0.15f);
	    }

            Invoke("CookingSpawn", WaitTimer);
            if (CookingSound)
                _audio = HF_AudioController.Play(CookingSound, cookingSoundLoop);

            // Held until CookingSpawn, so GetMinFreeSpawnPoint keeps the last free point back for
            // this object.
            SpawnPointsDonor.reservedCount++;

            // The charge is taken when cooking starts, not when the object appears.
            if (!_infinite)
                ReduceCharge();

            if (!IsInSafe)
                OnHiddenObjectsUpdate();

            // Blocks OnInteraction until CookingSpawn runs.
            inProgress = true;
        }
		else
            Spawn(PrefabToSpawn, -1, true);    
    }

    GameObject coordsHelper;

    void UpdateCoordsHelper()
    {
        if (coordsHelper != null)
            coordsHelper.transform.position = SpawnPointsDonor.SpawnPoints[cookingSpawnPoint].Position;
    }

    bool inProgress = false;

    /// <summary>
    /// Runs WaitTimer seconds after TryToSpawn: releases the reservation, stops the looping sound
    /// and end-of-cooking shaking, searches the free point again, marks it filled and creates the
    /// prefab unless a cup is set. Example: 3 points with 0 and 1 filled and one reservation;
    /// TryToSpawn got point 2, and here, with the reservation gone, the search returns point 2
    /// again.
    /// </summary>
    void CookingSpawn()
    {
        // If the HUD is not showing when the timer fires, the spawn is tried again a moment later.
        if (HF_UIController.Instance.CurrentState != HF_UIScreenState.HUD)
        {
            Invoke("CookingSpawn", 0.1f);
            return;
        }
        
        SpawnPointsDonor.reservedCount--;

        if (cookingSoundLoop)
        {
            HF_AudioController.Stop(CookingSound, false, _audio);
            _audio = -1;
        }

        if (EndVibrateTime < 0)
            EndVibrate();

        inProgress = false;

        int i = -1;
        if (IsInSafe)
            i = 0;
        else
            i = GetMinFreeSpawnPoint();

        cookingSpawnPoint = i;

        if (!IsInSafe)
        {
            SpawnPointsDonor.SpawnPointsFilled[cookingSpawnPoint] = true;
            OnHiddenObjectsUpdate();
        }
        // Cleared so GetSpawnedInteractable reports null when the prefab has neither component.
        spawnedInteractable = null;

        HF_AudioController.Play(OnSpawnSound);

        Vector3 position = Vector3.zero;
        position = SpawnPointsDonor.SpawnPoints[cookingSpawnPoint].Position;

        GameObject spawned = null;
        if (MachineCup == null)
            spawned = (GameObject)Instantiate(PrefabToSpawn, position, Quaternion.identity);
        if (spawned)
        {
            // A negative EndVibrateTime means the shaking lasts until the spawn; the object is
            // attached to the helper if it exists (a spawner in the cart has none).
            if (EndVibrateTime < 0 || coordsHelper == null) {
				if (coordsHelper != null) {
					spawned.transform.parent = coordsHelper.transform;
					// Zero local position moves the object from the point searched here onto the
					// helper, which sits on the point chosen in TryToSpawn.
					spawned.transform.localPosition = Vector3.zero;
					spawned.transform.localScale = Vector3.one;
				} else if (HF_InteractableManager.Instance)
					spawned.transform.parent = HF_InteractableManager.Instance.transform;
			} else {
				spawned.transform.parent = coordsHelper.transform;
				spawned.transform.localPosition = Vector3.zero;
				spawned.transform.localScale = Vector3.one;
			}

            // A safe object is moved under Premiums whatever its earlier parent.
            if (IsInSafe)
            {
                spawned.transform.parent = HF_InteractableManager.Instance.Premiums;
            }

            var spawnedCombined = spawned.GetComponent<HF_Combined>();
            if (spawnedCombined)
            {
                spawnedCombined.Spawner = this;
				spawnedCombined.SpawnPointIndex = cookingSpawnPoint;
                // Only HF_Combined objects go through FireOnCookedDone; HF_Cooking objects are
                // just linked to this spawner.
                FireOnCookedDone(spawnedCombined);
                spawnedInteractable = spawnedCombined;
            }
            else
            {
                var spawnedCooking = spawned.GetComponent<HF_Cooking>();
                if (spawnedCooking)
                {
                    spawnedCooking.Spawner = this;
					spawnedCooking.SpawnPointIndex = cookingSpawnPoint;
                    spawnedInteractable = spawnedCooking;
                }
                else
                    return;
            }
        }

    }

    private HF_Interactable spawnedInteractable;

    /// <summary>
    /// With spawnIfNull, spawns at once, ignoring WaitTimer and using a charge, when nothing is
    /// recorded; the result is still null if that spawn fails.
    /// </summary>
    public HF_Interactable GetSpawnedInteractable(bool spawnIfNull = false)
    {
        if (spawnIfNull)
            if (spawnedInteractable == null)
                Spawn(PrefabToSpawn, -1, true);

        return spawnedInteractable;
    }

    /// <summary>
    /// Spawns prefab at once. forceSpawnPoint is used only when it is above 0, so forcing point 0
    /// falls back to the lowest free point. Returns false when no point is free, when a charge is
    /// needed and none is left, or when nothing was spawned.
    /// </summary>
    public bool Spawn(GameObject prefab, int forceSpawnPoint = -1, bool useCharges = true, bool isTutor = false)
    {
        int i = -1;
        if (IsInSafe)
            i = 0;
        else
        {
            if (forceSpawnPoint > 0)
                i = forceSpawnPoint;
            else
                i = GetMinFreeSpawnPoint();
        }

        if (i < 0)
            return false;      

        // The point is checked before charges, so with no free point there is no fail feedback.
        if (_lastChild == 0 && useCharges)
        {
            OnFailInteraction();
            return false;
        }

        spawnedInteractable = null;

        if (!isTutor)
            HF_AudioController.Play(OnSpawnSound); 

        // The premium sound plays in addition to OnSpawnSound, even for tutorial spawns.
        if (prefab.name.StartsWith("Premium") || prefab.name.StartsWith("premium"))
            HF_AudioController.Play("refill_premium_item");

        Vector3 position = Vector3.zero;
        position = SpawnPointsDonor.SpawnPoints[i].Position;

        GameObject spawned = null;
        if (MachineCup == null)
            spawned = (GameObject)Instantiate(prefab, position, Quaternion.identity);
        if (spawned)
        {
            if (HF_InteractableManager.Instance)
                spawned.transform.parent = HF_InteractableManager.Instance.transform;

            string id = string.Empty;
            bool particle = HF_InteractableManager.Instance.Premiums.childCount == 1 ? false : true;

            if (IsInSafe)
            {
                // Reads the ID of the premium already under Premiums before the new object is
                // parented there.
                var cmpInSafe = HF_InteractableManager.Instance.Premiums.GetComponentInChildren<HF_Combined>();
                if (cmpInSafe != null)
                    id = HF_InteractableManager.Instance.Premiums.GetComponentInChildren<HF_Combined>().ID;
                
                spawned.transform.parent = HF_InteractableManager.Instance.Premiums;
            }

            var spawnedCombined = spawned.GetComponent<HF_Combined>();
            if (spawnedCombined)
            {
                // In the safe, the spawn particle is dropped when the new object has the same ID
                // as the premium already there.
                if (spawnedCombined.ID == id)
                    particle = false;
                else
                    particle = true;

                spawnedCombined.Spawner = this;
				spawnedCombined.SpawnPointIndex = i;
                FireOnCookedDone(spawnedCombined);
                spawnedInteractable = spawnedCombined;
            }
            else
            {
                var spawnedCooking = spawned.GetComponent<HF_Cooking>();
                if (spawnedCooking)
                {
                    spawnedCooking.Spawner = this;
                    spawnedCooking.SpawnPointIndex = i;
                    // Outside the safe, a cooking object is moved to this spawner's parent instead
                    // of the manager.
                    if (!IsInSafe)
                        spawnedCooking.transform.parent = transform.parent;

                    spawnedInteractable = spawnedCooking;
                }
                else
                    return false;
            }

			if (!particle && spawnedCombined != null)
                spawnedCombined.particleOnSpawn = null;
            
            // Charges are taken only after an instantiated object with a known component.
            if (!_infinite && useCharges)
                ReduceCharge();


			if (!IsInSafe)
			{
				// Flags are set on the donor, so spawners sharing it see the point as taken.
				SpawnPointsDonor.SpawnPointsFilled [i] = true;
				OnHiddenObjectsUpdate ();
			}	
			return true;
		} 
		return false;
    }

    /// <summary>
    /// Hides the top charge sprite and lowers the count, clamped at 0. Example: 3 charges hide
    /// Sprites[2] and leave 2.
    /// </summary>
    public void ReduceCharge()
    {
        if (Sprites.Count > 0)
            Sprites[_lastChild - 1].SetActive(false);
        _lastChild--;
        if (_lastChild < 0) _lastChild = 0;
    }

    /// <summary>
    /// True only when every sprite counts as a charge.
    /// </summary>
    public bool IsFull()
    {
        return _lastChild == Sprites.Count;
    }

    /// <summary>
    /// Always raises FireOnCooked. When an object is given and OnCooked has a listener, the
    /// controller's exception list is replaced so only that object and, for non-cooking objects,
    /// the tutorial's current order stay usable.
    /// </summary>
    public void FireOnCookedDone(HF_Interactable o)
    {
        if (o == null || OnCooked == null)
        {
            FireOnCooked();
            return;
        }

        FireOnCooked();

        HF_InteractionController.Instance.BlockAllExceptions.Clear();
        HF_InteractionController.Instance.BlockAllExceptions.Add(o);
        if (!(o is HF_Cooking))
            HF_InteractionController.Instance.BlockAllExceptions.Add(HF_Tutorial.Instance.CurrentOrder);
    }

    public List<GameObject> DisableObjects;

    /// <summary>
    /// Updates state of spawner
    /// </summary>
    void OnHiddenObjectsUpdate()
    {
        // DisableWhenNotEmpty is active only when no donor point is filled; ObjectsToHide below
        // get the same state, so both need the donor's flags to exist.
        if (DisableWhenNotEmpty != null)
        {
            bool b = true;
            for (int i = 0; i < SpawnPointsDonor.SpawnPointsFilled.Length; i++)
            {
                if (SpawnPointsDonor.SpawnPointsFilled[i])
                {
                    b = false;
                    break;
                }
            }
            DisableWhenNotEmpty.SetActive(b);
        }

        if (ObjectsToHide == null || ObjectsToHide.Length <= 0)
            return;

        bool[] sp = SpawnPointsDonor.SpawnPointsFilled;

        bool disable = false;

        for (int i = 0; i < sp.Length; i++)
        {
            if (sp[i])
            {
                disable = true;
                break;
            }
        }
        foreach (var go in ObjectsToHide)
        {
            if (go != null)
                go.SetActive(!disable);
        }
    }

    /// <summary>
    /// Frees point i on the donor and refreshes the hidden objects; a safe spawner ignores it.
    /// </summary>
    public void ClearSpawnPointFill(int i)
    {
        if (!IsInSafe)
        {
            SpawnPointsDonor.SpawnPointsFilled[i] = false;
            OnHiddenObjectsUpdate();
        }
    }

    /// <summary>
    /// Returns a free spawn point index, or -1
    /// </summary>
    /// <returns></returns>
    public int GetMinFreeSpawnPoint()
    {
        // Free points are counted first: while a timed spawn is pending, the last free point is
        // held back for it. Example: 3 points, two filled, reservedCount 1 give freeSpawns 1 and
        // return -1.
        int freeSpawns = 0;
        foreach (bool sp in SpawnPointsDonor.SpawnPointsFilled)
        {
            if (!sp)
                freeSpawns++;
        }

        if (SpawnPointsDonor.reservedCount > 0 && freeSpawns == 1)
            return -1;

        // Otherwise returns the highest free index with StartFillingFromLast, else the lowest.
        if (StartFillingFromLast)
        {
            for (int i = SpawnPointsDonor.SpawnPoints.Length - 1; i >= 0; i--)
            {
                if (!SpawnPointsDonor.SpawnPointsFilled[i])
                    return i;
            }
        }
        else
        {
            for (int i = 0; i < SpawnPointsDonor.SpawnPoints.Length; i++)
            {
                if (!SpawnPointsDonor.SpawnPointsFilled[i])
                    return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Selection is dropped when scaling is disabled or a CookingSpawn is pending, and no highlight
    /// is shown when a cooking prefab has no free point or a cup or its other cup is busy.
    /// </summary>
    public override void OnSelectionActive()
    {
        if (DoNotScale() || IsInvoking("CookingSpawn"))
        {
            OnSelectionLost();
            return;
        }            

        if ((MachineCup == null) && PrefabToSpawn != null && PrefabToSpawn.GetComponent<HF_Cooking>() != null && GetMinFreeSpawnPoint() == -1)
            return;

        if (Sprites.Count <= 0)
        {
            base.OnSelectionActive();
        }
        else
        {
            if (MachineCup != null)
            {
                if (!MachineCup.IsFree || (MachineCup.OtherCup != null && !MachineCup.OtherCup.IsFree))
                    return;
            }

            // Infinite or _scaleAllChilds spawners scale as a whole; otherwise only the top charge
            // sprite grows. Example: 3 charges scale Sprites[2]; 0 charges clamp to Sprites[0].
            if (_scaleAllChilds || _infinite)
                Scale.Set(Vector2.one * HF_Constants.ScaleMultiplierOnSelection);
            else
            {
                var last = (_lastChild - 1) < 0 ? 0 : (_lastChild - 1);
                Sprites[last].transform.localScale = Vector2.one * HF_Constants.ScaleMultiplierOnSelection;
            }
        }
    }

    /// <summary>
    /// Undoes OnSelectionActive's scaling with the same choice of whole object or top sprite.
    /// </summary>
    public override void OnSelectionLost()
    {
        if (Sprites.Count <= 0)
        {
            base.OnSelectionLost();
        }
        else
        {
            if (_scaleAllChilds || _infinite)
                Scale.Set(Vector2.one);
            else
            {
                var last = (_lastChild - 1) < 0 ? 0 : (_lastChild - 1);
                Sprites[last].transform.localScale = Vector2.one ;
            }
        }
    }

    public Action OnCombinedDestruction;

    public void FireOnCombinedDestruction()
    {
        if (OnCombinedDestruction != null)
            OnCombinedDestruction();
    }

    /// <summary>
    /// A press on a child counts as a click on the spawner.
    /// </summary>
    public override void OnChildDown(GameObject child)
    {
        base.OnChildDown(child);

        OnInteraction();
    }

    /// <summary>
    /// A safe spawner snaps back to its starting scale each time it is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (IsInSafe)
            Scale.SetInstant(Scale.StartValue);
    }

    internal HF_AutospawnableCombined AutospawnableParent;

}
