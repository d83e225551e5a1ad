/*
 * Fills a spawned HF_SwedenGlass and tracks the charges left with a row of sprite objects.
 * _lastChild counts those charges; when only the last child is shown and no refill is running, its
 * setter activates only the sprite at that count. Spawn checks for a charge, hands the glass the
 * fill id, spends a charge unless the filler is infinite, then plays the animation and locks the
 * glass. Update waits for that animation to stop, unlocks the glass and fires the cooked event.
 * Refill restores charges step by step through a coroutine or redraws them through Refresh.
 */
using System.Collections;
using UnityEngine;

public class HF_SwedenGlassFiller : HF_Interactable
{
    #region Fields

    public HF_Spawner Spawner;
    public string Id;
    public string FillID;
    [SerializeField] private AudioClip _cookingSound;
    [SerializeField] private bool _infinite = true;

    [SerializeField] private bool _oneAtTime = true;
    public System.Collections.Generic.List<GameObject> Sprites;

    private bool checkForAnimation;

    private int _maxChargeCount;

    [SerializeField] private bool _showOnlyLastChild;

    private int lc;

    private bool _isRefilling;

    private HF_SwedenGlass glass;

    [SerializeField] private HF_Animations _animOnRefill;

    #endregion

    #region Props

    public override string ID
    {
        get { return Id; }
    }

    /// <summary>
    /// Example: with 3 sprites, showing only the last child, a value of 2 leaves only Sprites[1]
    /// active.
    /// </summary>
    private int _lastChild
    {
        get { return lc; }
        set
        {
            lc = value;
            if (_showOnlyLastChild && !_isRefilling)
            {
                for (var a = 0; a < Sprites.Count; a++)
                {
                    Sprites[a].SetActive(a + 1 == lc);
                }
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the one-at-a-time flag, which Refill uses to choose the stepwise coroutine path.
    /// </summary>
    public bool IsRefillAll()
    {
        return _oneAtTime;
    }

    private void Start()
    {
        // Charges start at the sprite count. An infinite filler sets the count to 1, and since
        // Spawn decrements only when the filler is finite, the count never reaches zero.
        _maxChargeCount = _lastChild = Sprites.Count;
        if (_infinite)
        {
            _lastChild = 1;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();

        base.OnDestroy();
    }

    public override void FireOnDraggingSuccess()
    {
        return;
    }

    public void Refill()
    {
        if (_animOnRefill && !_animOnRefill.isPlaying)
        {
            _animOnRefill.Play();
        }

        // The stepwise path runs only while charges are below the sprite count. The coroutine is
        // skipped on an inactive object, but OnRefillingEnd still clears the flag after one
        // second.
        if (IsRefillAll() && _lastChild < Sprites.Count)
        {
            _isRefilling = true;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(StartRefilling());
            }

            Invoke("OnRefillingEnd", 1f);
        }
        else
        {
            Refresh();
        }
    }

    private IEnumerator StartRefilling()
    {
        // Adds one charge every 0.15 seconds; with 5 sprites and 2 charges left it runs three
        // steps.
        var step = Sprites.Count - _lastChild;
        for (var k = 0; k < step; k++)
        {
            RefillOneElement();
            yield return new WaitForSeconds(0.15f);
        }
    }

    private void OnRefillingEnd()
    {
        _isRefilling = false;
    }

    private void RefillOneElement()
    {
        _lastChild++;
        // The count is clamped to the sprite count taken at Start, and every sprite up to the
        // count is then activated.
        if (_lastChild > _maxChargeCount)
        {
            _lastChild = _maxChargeCount;
        }

        for (var a = 0; a < _lastChild; a++)
        {
            Sprites[a].SetActive(true);
        }
    }

    public void Refresh()
    {
        // An inactive, finite filler is topped up to full here. When only the last child is shown,
        // the setter handles the sprites, so the loop is skipped.
        if (!gameObject.activeSelf && !_infinite)
        {
            _lastChild = _maxChargeCount;
        }

        if (_showOnlyLastChild)
        {
            return;
        }
        for (var a = 0; a < _lastChild; a++)
        {
            Sprites[a].SetActive(true);
        }
    }

    public bool IsBusy()
    {
        // The filler is busy while the inherited animation plays, and OnSelectionActive then drops
        // the selection.
        return Anim && Anim.isPlaying;
    }

    public override void OnSelectionActive()
    {
        if (DoNotScale() || IsBusy())
        {
            OnSelectionLost();
            return;
        }
        base.OnSelectionActive();
    }

    private void Update()
    {
        // Acts only after Spawn has started an animation, and only on the first frame after it has
        // stopped.
        if (!checkForAnimation || Anim.isPlaying)
        {
            return;
        }
        glass.Unlock();
        FireOnCookedDone(Spawner.GetSpawnedInteractable());
        checkForAnimation = false;
        HF_AudioController.Stop(_cookingSound, false, -1);
    }

    public void FireOnCookedDone(HF_Interactable o)
    {
        if (o == null || OnCooked == null)
        {
            FireOnCooked();
        }
        else
        {
            FireOnCooked();
            // Limits interaction to the spawned item, plus the tutorial's current order unless
            // that item is an HF_Cooking.
            HF_InteractionController.Instance.BlockAllExceptions.Clear();
            HF_InteractionController.Instance.BlockAllExceptions.Add(o);
            if (!(o is HF_Cooking))
            {
                HF_InteractionController.Instance.BlockAllExceptions.Add(HF_Tutorial.Instance.CurrentOrder);
            }
        }
    }

    public override void OnInteraction()
    {
        FireOnClick();
        Spawn();
    }

    public void Spawn(bool auto = false)
    {
        // With no charges left, a manual tap reports a failure and an automatic call returns
        // quietly.
        if (_lastChild == 0)
        {
            if (!auto)
            {
                OnFailInteraction();
            }
            return;
        }
        var spawnedInteractable = Spawner.GetSpawnedInteractable();
        if (!(spawnedInteractable is HF_SwedenGlass))
        {
            return;
        }
        // The glass receives the current animation time as its AnimationDuration. If
        // SetComponentByID refuses the fill, no charge is spent and no animation plays.
        var d = 0f;
        if (Anim)
        {
            d = Anim.GetTime();
        }
        glass = spawnedInteractable as HF_SwedenGlass;
        glass.AnimationDuration = d;
        if (!glass.SetComponentByID(FillID))
        {
            return;
        }
        if (!_infinite)
        {
            if (Sprites.Count > 0)
            {
                // Hides the sprite of the charge being spent; with 3 charges Sprites[2] is hidden
                // and the count drops to 2.
                Sprites[_lastChild - 1].SetActive(false);
            }
            _lastChild--;
            if (_lastChild < 0)
            {
                _lastChild = 0;
            }
        }
        if (Anim)
        {
            Anim.Play();
            HF_AudioController.Play(_cookingSound);
            checkForAnimation = true;
            glass.Lock();
        }
    }

    /// <summary>
    /// Full means the charge count equals the sprite count.
    /// </summary>
    public bool IsFull()
    {
        return _lastChild == Sprites.Count;
    }
    #endregion
}
