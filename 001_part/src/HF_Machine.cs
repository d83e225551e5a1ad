/*
 * Charge-based producer tied to a cup and a spawner. A click, or an auto interaction from the cup,
 * first checks that no other active machine on the cup is busy. It then uses one charge, shown by
 * the Sprites list, and starts Anim. Update waits until the animation time has passed, then spawns
 * PrefabToSpawn through the current spawner and frees the cup. Start must run before the other
 * members, because it picks Spawner, PrefabToSpawn, Cup and DoneAnimation. Refill restores charges
 * either all at once or one element at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HF_Machine : HF_Interactable
{
    public List<HF_Spawner> SpawnerList = new List<HF_Spawner>();

    /// <summary>
    /// Start assigns the first non-null, active entry of SpawnerList here and dereferences it at
    /// once, so at least one such entry must exist.
    /// </summary>
    [HideInInspector]
    public HF_Spawner Spawner;//current spawneer

    /// <summary>
    /// Set by Spawn when Anim starts; Update polls animTime and spawns once it has passed, then
    /// clears this only if the spawn succeeded.
    /// </summary>
    private bool checkForAnimation;
    private float animTime;
    /// <summary>
    /// Handle returned by HF_AudioController.Play for the looping cooking sound; -1 means nothing
    /// is playing.
    /// </summary>
    private int _audio = -1;

    public string Id;
    public GameObject PrefabToSpawn;

    [SerializeField]
    private HF_Animations DoneAnimation;//played on machineCup when cookie is spawning (only when cup already finish, and player don't take the cookie)

    /// <summary>
    /// Set to Sprites.Count in Start unless ReduceTo ran first; RefillOneElement and Refresh use it
    /// as the charge ceiling.
    /// </summary>
    private int _maxChargeCount;//?only for refilling

    [SerializeField]
    private AudioClip _cookingSound;
    public override string ID
    {
        get
        {
            return Id;
        }
    }

    public List<GameObject> Sprites = new List<GameObject>();
    [SerializeField]
    private bool _showOnlyLastChild;

    [SerializeField]
    private bool firstMachine = true; //spawner will spawn 2 objects with internal machine objects

    [SerializeField]
    private bool _infinite = true;//If machine has infinite using

    public GameObject[] thisMustVibrateToo;

    public float vibration = 1f;

	internal HF_MachineCup Cup;

    [SerializeField]
    private bool _oneAtTime = true;//true if machine fills by one element or by reverse animation
    private int lc;
    /// <summary>
    /// With _showOnlyLastChild and no refill running, only Sprites[lc - 1] stays active: with 3
    /// sprites and lc = 2 only index 1 shows, and lc = 0 hides them all.
    /// </summary>
    private int _lastChild
    {
        get
        {
            return lc;
        }
        set
        {
            lc = value;
            if (_showOnlyLastChild && !_isRefilling)
            {
                for (int i = 0; i < Sprites.Count; i++)//will show only last child
                {
                    Sprites[i].SetActive(i + 1 == lc);
                }
            }
        }
    }


    public bool IsRefillAll()
    {
        return _oneAtTime;
    }

    public List<GameObject> DisableObjects = new List<GameObject>(); //child was selected or refilled

    private bool _isRefilling;

    [SerializeField]
    private HF_Animations _animOnRefill;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < SpawnerList.Count; i++)
        {
            if (SpawnerList[i] == null || !SpawnerList[i].gameObject.activeSelf)
            {
                continue;
            }
            Spawner = SpawnerList[i];
            break;
        }
        if (firstMachine)
        {
            PrefabToSpawn = Spawner.FirstMachineSpawn;
        }
        else
        {
            PrefabToSpawn = Spawner.SecondMachineSpawn;
        }
        // ReduceTo sets exclusion, so a count reduced before Start is kept. Infinite machines hold
        // the count at 1, and Spawn never decrements it for them.
        if (!exclusion)
        {
            _maxChargeCount = _lastChild = Sprites.Count;
            if (_infinite)
            {
                _lastChild = 1;
            }
        }
        if (!firstMachine && Spawner.SecondMachineCup != null)//only second cup can fill this machine and only in this case
        {
            Cup = Spawner.SecondMachineCup;
        }
        else if (Spawner.MachineCup)
        {
            Cup = Spawner.MachineCup;
        }
        
        // Overwrites the serialized DoneAnimation with the chosen cup's animation for this machine
        // slot.
        DoneAnimation = (firstMachine)?(Cup.DoneAnimation):(Cup.SecondDoneAnimation);

    }
    new void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
        base.OnDestroy();
    }
    public override void FireOnDraggingSuccess()
    {

    }
    public void Refill()
    {
        if (_animOnRefill && !_animOnRefill.isPlaying)//if animation exist we will play it
        {
            _animOnRefill.Play();
        }
        // Example: with 4 sprites and a count of 2, 2 < 3, so the coroutine adds the 2 missing
        // charges 0.15 s apart; with a count of 3, Refresh runs instead. _isRefilling stays true
        // until OnRefillingEnd is invoked after 1 s.
        if (IsRefillAll() && _lastChild < Sprites.Count - 1)//if child is not full
        {
            _isRefilling = true;
            if (gameObject.activeInHierarchy)
            {

                StartCoroutine(StartRefilling());//will start filling child
            }
            Invoke("OnRefillingEnd", 1);//end of refilling
        }
        else
        {
            Refresh();
        }

        // Cooks at once after a refill when this machine belongs to the spawner's main cup, that
        // cup auto-spawns and is occupied, and this machine is idle.
        if (Cup && Spawner.MachineCup.Machines.Contains(this) && Cup.Autospawn && !Cup.IsFree && !IsBusy())
        {
            OnInteraction();
        }
    }

    private bool exclusion;
    /// <summary>
    /// Sets the count, then hides sprites from the end down to index number; with 5 sprites and
    /// number 2, indices 4, 3 and 2 are hidden.
    /// </summary>
    public void ReduceTo(int number)
    {
        _lastChild = number;
        for (int i = Sprites.Count; i > number; i--)
        {
            Sprites[i - 1].SetActive(false);
        }
        exclusion = true;
    }
    private IEnumerator StartRefilling()
    {
        // step is computed once at the start; with 4 sprites and 1 charge, three elements are
        // added.
        int step = Sprites.Count - _lastChild;
        for (int i = 0; i < step; i++)
        {
            RefillOneElement();
            yield return new WaitForSeconds(0.15f);
        }
    }
    private void OnRefillingEnd()//end of refilling
    {
        _isRefilling = false;
    }
    private void RefillOneElement()//refilling without stacking animation
    {
        _lastChild++;
        if (_lastChild > _maxChargeCount)
        {
            _lastChild = _maxChargeCount;
        }
        for (int i = 0; i < _lastChild; i++) //will show other childs
        {
            Sprites[i].SetActive(true);
        }
    }

    //refreshing without animation
    //dnishe was empty
    public void Refresh()
    {
        // Only finite machines are reset to the maximum; infinite ones keep their count and only
        // re-show sprites up to it.
        if (!_infinite)
        {
            _lastChild = _maxChargeCount;
        }
        if (!_showOnlyLastChild)//show childs behind parent
        {

            for (int i = 0; i < _lastChild; i++)
            {
                Sprites[i].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Busy while its own Anim or the cup's done animation plays; Spawn, OnSelectionActive and the
    /// other machines sharing the cup all check this.
    /// </summary>
    public bool IsBusy()//if machine produces smth,
    {
        return (Anim && Anim.isPlaying) || (DoneAnimation && DoneAnimation.isPlaying);// produces smth -> busy

    }
    /// <summary>
    /// Returns true only at zero charges. An auto call spawns the fail effect at the cup texture, a
    /// manual call triggers OnFailInteraction, and the out-of-charges sound plays in both cases.
    /// </summary>
    public bool CheckForFailParticle(
        bool auto)
	{
        bool result = false;
        if (_lastChild == 0)
        {//no charges left
            if (auto)
            {
                Instantiate(HF_GameController.Instance.FailUsingEffect, Spawner.MachineCup.CupTexture.transform.position, Quaternion.identity);
            }
            else
            {
                OnFailInteraction();
            }
            HF_AudioController.Play("out_of_charges_sound");
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Needs an occupied cup (IsFree false) and an idle machine, then at least one charge, before
    /// it hides the top sprite and decrements the count.
    /// </summary>
    public void Spawn(bool auto = false)
    {
        if (Cup.IsFree || IsBusy())
            return;

        if (CheckForFailParticle(auto))
            return;

        Cup.UpdateVisual(false);

        if (!_infinite)
        {
            if (Sprites.Count > 0)
            {
                try
                {
                    Sprites[_lastChild - 1].SetActive(false);
                }
                catch
                {
                }
            }

            _lastChild--;

            if (_lastChild < 0)
            {

                _lastChild = 0;//no child was devoted
            }
        }

        if (Anim)
        {
            Anim.Play();

            // The spawn moment is the current time plus the animation length; for example, at
            // Time.time 10 with a 2 s animation, Update spawns once time reaches 12.
            animTime = Time.time + Anim.GetTime();
            _audio = HF_AudioController.Play(_cookingSound, true);
            checkForAnimation = true;
        }

    }
    private HF_Vibrator _vibrator;
    /// <summary>
    /// The vibrator is added to this GameObject on first access and cached.
    /// </summary>
    HF_Vibrator vibrator
    {
        get
        {
            if (_vibrator == null)
            {
                _vibrator = HF_Utils.GetOrAddComponent<HF_Vibrator>(gameObject);
            }
            return _vibrator;
        }
    }
    //animation is running. need to vibrate
    void DoVibrate()
    {
        if (vibrator != null)
        {
            vibrator.isPlaying = true;
        }
    }
    void EndVibrate()
    {
        if (vibrator != null)
        {
            vibrator.isPlaying = false;
        }
    }

    public override void OnSelectionActive()
    {
        // With Autospawn the cup always allows work; otherwise any other active, busy machine on
        // the same cup blocks it. A blocked selection calls OnSelectionLost so the scale is reset.
        bool machinesCanWork = Cup.Autospawn || Cup.Machines.Find(m => m != this && m.gameObject.activeSelf && m.IsBusy()) == null;

        if (DoNotScale() || IsBusy() || Cup.IsFree || !machinesCanWork)
        {
            OnSelectionLost();
            return;
        }
        base.OnSelectionActive();
    }

    /// <summary>
    /// Set when cooking finishes. On a later frame it hides the cup texture if the cup auto-spawns
    /// or has been freed.
    /// </summary>
    bool removeCup;
    // Update is called once per frame
    void Update()
    {
        if (removeCup && animTime <= Time.time)
        {
            if ((!Cup.Autospawn && Cup.IsFree) || Cup.Autospawn)
            {
                if (Cup.CupTexture)
                {
                    Cup.CupTexture.gameObject.SetActive(false);
                }
            }
            removeCup = false;
        }

        if (checkForAnimation && animTime <= Time.time)
        {

            removeCup = true;
            HF_MachineCup oldCp = Spawner.MachineCup;
            Spawner.MachineCup = null;//if two or more machines in scene we will make cup null, because no other machines can spawn prefab
            // A second machine makes the spawner fill its points starting from the last one.
            Spawner.StartFillingFromLast = (!firstMachine);
            // spawn prefab here
            bool spawned = Spawner.Spawn(this.PrefabToSpawn, -1, false, false);
            // On failure checkForAnimation stays true, so every frame retries the spawn. The done
            // animation plays meanwhile, which also keeps IsBusy true.
            if (spawned)
            {
                FireOnCookedDone(Spawner.GetSpawnedInteractable(false));
                checkForAnimation = false;
                Cup.IsFree = true;
                if (DoneAnimation && DoneAnimation.isPlaying)
                {
                    DoneAnimation.Stop();
                }
            }
            else
            {
                if (DoneAnimation && !DoneAnimation.isPlaying)//if other spawner can't spawn object we need to wait this spawner
                {
                    DoneAnimation.Play();
                    if (!Cup.IsFree)
                    {
                        Cup.CupTexture.gameObject.SetActive(false);//to show boostrix
                    }
                }
            }
            // The cooking loop is stopped after the first attempt whether or not the spawn
            // succeeded, and the cup reference is restored afterwards.
            if (_audio != -1)
            {
                HF_AudioController.Stop(_cookingSound,false,_audio);
            }
            _audio = -1;
            Spawner.MachineCup = oldCp;
            oldCp = null;
        }
        //vibration

        if (vibrator != null && Anim != null)
        {
            // Each frame the vibrator mirrors whether Anim is playing, which overrides DoVibrate
            // and EndVibrate.
            vibrator.isPlaying = Anim.isPlaying;
        }

    }
    public void FireOnCookedDone(HF_Interactable o)
    {

        // FireOnCooked fires in every case. Only when something spawned and OnCooked has
        // subscribers is interaction limited to that object, plus the tutorial's current order
        // unless the object is an HF_Cooking.
        if (o == null || OnCooked == null)//if can not produce will fire only this function
        {
            FireOnCooked();
            return;
        }
        FireOnCooked();
        HF_InteractionController.Instance.BlockAllExceptions.Clear();
        HF_InteractionController.Instance.BlockAllExceptions.Add(o);//only cookie can be dragged
        if (!(o is HF_Cooking))
        {

            HF_InteractionController.Instance.BlockAllExceptions.Add(HF_Tutorial.Instance.CurrentOrder);//only order can be touched, taken or e.t.c.
        }
    }
    //Resolve trouble if machine cup is full or machines are busy
    public override void OnInteraction()
    {
        FireOnClick();

        bool machinesCanWork = true;
        // A manual cup lets only one active machine cook at a time; an auto-spawning cup skips
        // this check.
        if (!Cup.Autospawn)
        {
            List<HF_Machine> machines = Cup.Machines;
            for (int i = 0; i < machines.Count; i++)
            {
                if (!(machines[i]).gameObject.activeSelf)
                    continue;
                if (machines[i].IsBusy())
                {
                    machinesCanWork = false;
                    break;
                }
            }
        }

        if (machinesCanWork)
        {
            Spawn();
        }
    }
    /// <summary>
    /// Same gate as OnInteraction, but it calls Spawn(true), so running out of charges shows the
    /// fail effect instead of OnFailInteraction.
    /// </summary>
    public void OnAutoInteraction()
    {
        FireOnClick();
        bool machinesCanWork = true;
        if (!Cup.Autospawn)
        {
            List<HF_Machine> machines = Cup.Machines;
            for (int i = 0; i < machines.Count; i++)
            {
                if (!(machines[i]).gameObject.activeSelf)
                    continue;

                if (machines[i].IsBusy())
                {
                    machinesCanWork = false;
                    break;
                }
            }
        }
        if (machinesCanWork)
        {
            Spawn(true);
        }
    }

    //ready or not
    public bool IsFull()
    {
        // Compares against Sprites.Count, so an infinite machine held at 1 charge with several
        // sprites never reports full.
        return _lastChild == Sprites.Count;
    }
}
