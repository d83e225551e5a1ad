using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/Item")]
public class HF_Item : HF_Interactable
{
    public bool IsInfinite;
    public string Id;
    public int Price;
    public int UpgradeLvl;

    public List<GameObject> Sprites = new List<GameObject>(); //list of item states

    [SerializeField]
    private int _levelException = -1;//this level will not disable other sprites
    [SerializeField]
    private bool _showOnlyLastChild;//when isTrashed no other childs became hidden
    [SerializeField]
    private string _dragTexture = "DragTexture";//item texture when touch dragging
    [SerializeField]
    private bool _oneAtTime = true;//true if machine fills by one element or by reverse animation
    [SerializeField]
    private bool _hideAllSpritesOnStart;//wait for machine
    [SerializeField]
    private bool _scaleAllChilds;//do not scale Sprites[_lastChild], scaling all of them
    private Vector3 _lastChildPosition = Vector3.zero;

    //work with dnishe
    [SerializeField]
    private GameObject _dnishe;//if childs must be stacked

    public List<GameObject> DisableObjects = new List<GameObject>(); //if empty

    private bool _isRefilling;//truning on by refill function, turning off at the end

    [SerializeField]
    private bool _isBottles;//if child on waver can be selected and moved we need do not hide child on waver
    [SerializeField]
    private bool _disableTexture;//to have possibility to disable texture and don't show other child on the texture
    [SerializeField]
    private GameObject _textureToDisable;//texture needs to be disabled

    [SerializeField]
    private HF_Animations _animOnRefill;//animation from HF_Animations to play
    [SerializeField]
    private MeshRenderer hideWhenEmpty;
    //add event for updates in lastChild
    public Action OnCountChange;

    private int lc;
    private Vector3[] _spritesLocalPositions;//uses to save default state

    private bool exclusion;
    public override string ID
    {
        get
        {
            return Id;
        }
    }
    public override int Prc
    {
        get
        {
            return Price;
        }
    }
    //true if item must be filled all at time (by dnishe animation)
    public bool IsRefillAll()
    {
        return _oneAtTime;
    }

    protected bool ShouldDisableTexture
    {
        get
        {
            return _disableTexture && _textureToDisable != null;
        }
    }
    public int GetCount()
    {
        return _lastChild;
    }
    /// <summary>
    /// Every write fires OnCountChange, and when _showOnlyLastChild is set and no refill is running
    /// it activates only Sprites[value - 1], so 0 hides them all.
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
            if (OnCountChange != null)
            {
                OnCountChange();
            }
            if (_showOnlyLastChild && !_isRefilling)
            {
                for (int i = 0; i < Sprites.Count; i++)//will show only last child
                {
                    Sprites[i].SetActive(i + 1 == lc);
                }
            }

            if (hideWhenEmpty)
            {
                hideWhenEmpty.enabled = (lc != 0);
            }
        }
    }
    /// <summary>
    /// Marks the item so Start keeps this count instead of filling to Sprites.Count; call it before
    /// Start runs or Start will overwrite it.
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
    // Use this for initialization
    void Start()
    {
        // ReduceTo sets exclusion, so a count assigned before Start survives.
        if (!exclusion)
        {
            _lastChild = Sprites.Count;
        }

        // Sprites stay hidden until a machine fills them, except on the level equal to
        // _levelException - 1.
        if (_hideAllSpritesOnStart && HF_UIMapController.Instance.CurrentLevel != _levelException - 1)//in specific level we need to wait for some cookie
        {
            Unrefresh();
        }
        SaveDefaultState();
    }
    protected new void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
        if (currentAnimationMove != null)
        {
            currentAnimationMove.OnAnimationEnd -= OnRefillingEnd;
        }
        base.OnDestroy();
    }
    /// <summary>
    /// Stores world positions despite the array name; only filled when the object is active and has
    /// sprites, so later users of the array assume that happened.
    /// </summary>
    private void SaveDefaultState()
    {
        if (!gameObject.activeSelf || Sprites.Count <= 0)
        {
            return;
        }
        _spritesLocalPositions = new Vector3[Sprites.Count];
        for (int i = 0; i < Sprites.Count; i++)
        {
            _spritesLocalPositions[i] = new Vector3();
            _spritesLocalPositions[i] = Sprites[i].transform.position;
        }
    }
    private void RestoreDefaultState()
    {
        if (!gameObject.activeSelf || Sprites.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < Sprites.Count; i++)
        {
            Sprites[i].transform.position = _spritesLocalPositions[i];
        }
        // The bottom object goes back under the first sprite so the next stack animation starts
        // from the base.
        if (_dnishe && Sprites != null && Sprites.Count >= 1)
        {
            _dnishe.transform.position = Sprites[0].transform.position;
        }
    }
    //true if we don't need to fill up this item
    public bool IsFull()
    {
        return _lastChild == Sprites.Count;
    }
    //will reset all item object and disable them all, will be enabled only by machine
    public void Unrefresh()
    {
        // A running refill owns the count; clearing it midway would let the coroutine refill past
        // the emptied state.
        if (_isRefilling)
        {
            return;
        }
        _lastChild = 0;
        if (!_showOnlyLastChild)
        {
            for (int i = 0; i < Sprites.Count; i++)
            {
                Sprites[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Refills the stack with an animation when two or more slots are missing and _oneAtTime is
    /// set, otherwise at once through Refresh.
    /// </summary>
    public void Refill()
    {
        if (_isRefilling)//do not allow to refill other item when refilling was started (can set more than _max childs)
        {
            return;
        }
        bool spawnParticle = true;
        // A single-sprite item that is already full spawns no completion particle.
        if (Sprites.Count == 1 && _oneAtTime && _lastChild == 1)
        {
            spawnParticle = false;
        }
        if (_animOnRefill && !_animOnRefill.isPlaying)//if animation exist we will play it
        {
            _animOnRefill.Play();
        }
        // With 3 sprites this branch runs only when the count is 0 or 1; at 2 the item is topped
        // up instantly by Refresh.
        if (IsRefillAll() && _lastChild < Sprites.Count - 1)//if child is not full
        {
            _isRefilling = true;
            if (_isBottles)
            {
                // Bottle stacks set the full count first and then animate every sprite back to its
                // saved place.
                _lastChild = Sprites.Count;
                StartReverseStackAnimation(); //refilling at the same time

            }
            else
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(StartRefilling());//will start filling child
                }
                // The flag is cleared by timer after 1 second, independent of how long the
                // coroutine takes.
                Invoke("OnRefillingEnd", 1f);//end of refilling
            }
        }
        else
        {
            Refresh(false);
        }

        if (_hideAllSpritesOnStart && HF_UIMapController.Instance.CurrentLevel != _levelException && spawnParticle)//if child spawned
        {
            HF_Particles.Spawn("CombinedDoneBigItem", transform);

        }
    }
    private void OnRefillingEnd()//end of refilling
    {
        OnAnimEnd();
        _isRefilling = false;
    }
    private IEnumerator StartRefilling()
    {
        // The number of steps is fixed when the coroutine starts, for example 4 sprites with 1
        // left gives 3 steps 0.1 to 0.17 seconds apart.
        int step = Sprites.Count - _lastChild;
        for (int i = 0; i < step; i++)
        {
            RefillOneElement();
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.17f));
        }
    }
    private void RefillOneElement()//refilling without stacking animation
    {
        _lastChild++;
        // Clamped so a step never points past the last sprite.
        if (_lastChild > Sprites.Count)
        {
            _lastChild = Sprites.Count;
        }
        if (!_showOnlyLastChild) //will show other childs
        {
            for (int i = 0; i < _lastChild; i++)
            {
                Sprites[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Moves each remaining active sprite one slot down toward the saved positions, and moves the
    /// bottom object up under the new top.
    /// </summary>
    private void StartStackAnimation()//stacking animation (if child must be stacked and removed)
    {
        List<GameObject> activeObjects = Sprites.FindAll(t => t.activeSelf);

        if (activeObjects.Count <= 0)
        {
            return;
        }
        HF_Animations anim = HF_Utils.GetOrAddComponent<HF_Animations>(gameObject);// adds component if needed

        // One extra entry at the end is for the bottom object, or an empty move when there is
        // none.
        anim.moveAnimations = new HF_AnimationMove[activeObjects.Count + 1];

        for (int i = 0; i < activeObjects.Count; i++)
        {
            anim.moveAnimations[i] = new HF_AnimationMove();
            anim.moveAnimations[i].useWorldCoord = true;
            anim.moveAnimations[i].transform = activeObjects[i].transform;
            anim.moveAnimations[i].endTime = HF_Constants.StackAnimationSpeed;

            anim.moveAnimations[i].waypoints = new Vector2[1];

            if (i + 1 < activeObjects.Count && activeObjects.Count != 1)//stacking childs one by one
            {
                // Offset so that n active sprites take the last n saved positions, for example 5
                // saved and 3 active gives id 2.
                int id = _spritesLocalPositions.Length - activeObjects.Count;
                anim.moveAnimations[i].waypoints[0] = _spritesLocalPositions[i + id];
            }
            else//put last child into dnishe
            {
                anim.moveAnimations[i].waypoints[0] = _spritesLocalPositions.Last();
            }
        }
        int id2 = activeObjects.Count;
        anim.moveAnimations[id2] = new HF_AnimationMove();
        anim.moveAnimations[id2].useWorldCoord = true;
        anim.moveAnimations[id2].waypoints = new Vector2[1];
        if (_dnishe != null)
        {
            anim.moveAnimations[id2].transform = _dnishe.transform;
            // Clamped into 1..Count-1 so the index stays valid even when the count is 0 or full.
            int id = Mathf.Clamp(Sprites.Count - _lastChild - 2, 1, Sprites.Count - 1);
            anim.moveAnimations[id2].waypoints[0] = Sprites[id].transform.position;
            anim.moveAnimations[id2].endTime = HF_Constants.StackAnimationSpeed;
        }
        else
        {
            anim.moveAnimations[id2].transform = transform;//empty animation
            anim.moveAnimations[id2].waypoints[0] = transform.position;//empty animation
            anim.moveAnimations[id2].endTime = 0;//empty animation
        }
        anim.Play();

    }
    private void OnAnimEnd()
    {

    }
    private HF_AnimationMove currentAnimationMove;
    /// <summary>
    /// The first move's end event clears _isRefilling, so the item is locked until that animation
    /// finishes.
    /// </summary>
    private void StartReverseStackAnimation()
    {
        for (int i = 0; i < _lastChild; i++)
        {
            Sprites[i].SetActive(true);
        }
        HF_Animations anim = HF_Utils.GetOrAddComponent<HF_Animations>(gameObject);// adds component if needed

        anim.moveAnimations = new HF_AnimationMove[Sprites.Count + 1];

        for (int i = 0; i < Sprites.Count; i++)
        {
            anim.moveAnimations[i] = new HF_AnimationMove();
            anim.moveAnimations[i].useWorldCoord = true;
            anim.moveAnimations[i].transform = Sprites[i].transform;
            anim.moveAnimations[i].endTime = HF_Constants.StackAnimationSpeed;
            anim.moveAnimations[i].waypoints = new Vector2[1];
            anim.moveAnimations[i].waypoints[0] = _spritesLocalPositions[i];
        }

        int id = Sprites.Count;
        anim.moveAnimations[id] = new HF_AnimationMove();
        anim.moveAnimations[id].useWorldCoord = true;
        anim.moveAnimations[id].waypoints = new Vector2[1];
        if (_dnishe != null)//we don't need to dnishe
        {
            anim.moveAnimations[id].transform = _dnishe.transform;
            anim.moveAnimations[id].waypoints[0] = _spritesLocalPositions[0];
            anim.moveAnimations[id].endTime = HF_Constants.StackAnimationSpeed;
        }
        else
        {
            anim.moveAnimations[id].transform = transform;//empty animation
            anim.moveAnimations[id].waypoints[0] = transform.position;//empty animation
            anim.moveAnimations[id].endTime = 0;//empty animation
        }
        anim.Play();

        // Drops the handler from the previous move so repeated refills don't fire OnRefillingEnd
        // twice.
        if (currentAnimationMove != null)
        {
            currentAnimationMove.OnAnimationEnd -= OnRefillingEnd;
        }
        currentAnimationMove = anim.moveAnimations[0];
        if (currentAnimationMove != null)
        {
            currentAnimationMove.OnAnimationEnd += OnRefillingEnd; //add event at the last object
        }
    }
    //refreshing without animation
    public void Refresh(bool onlyOneElement = false)
    {
        if (_isRefilling)//do not allow to refill other item when refilling was started (can set more than _max childs)
        {
            return;
        }
        // Keeps the current count; assigning it still reapplies visibility and fires
        // OnCountChange.
        if (onlyOneElement)
        {
            _lastChild = _lastChild;
        }
        else
        {
            _lastChild = Sprites.Count;
        }
        if (!_showOnlyLastChild)//show childs behind parent
        {

            for (int i = 0; i < _lastChild; i++)
            {
                Sprites[i].SetActive(true);
            }
        }

        // Sprite positions are reset only on a full refresh, so a dropped child doesn't snap the
        // stack back in the middle of a drag.
        if (!onlyOneElement)
        {
            RestoreDefaultState();
        }
    }
    //child must be moved as dragging - create new gameObject, create dragging gameObject
    public override void OnChildDown(GameObject child)
    {
        FireOnClick();

        // An empty stack yields no drag copy, but the click is still reported.
        if ((_lastChild - 1 < 0))//child is empty for some reason
        {
            return;
        }
        OnSelectionLost();//child is needed to be in default state
        // Only the first drag records the position, since a zero vector stands for "not yet
        // recorded".
        if (_lastChildPosition == Vector3.zero)
        {
            _lastChildPosition = Sprites[_lastChild - 1].transform.position;
        }

        if (Sprites.Count > 0 && !IsInfinite)//hides last child
        {

            // Infinite items keep their top sprite visible because the count never goes down.
            Sprites[_lastChild - 1].SetActive(false);
        }

        // Returns null when no child has the _dragTexture name, and the GetComponent call below
        // then throws.
        GameObject sharedDragTexture = GetSharedDragTexture();// dragging texture
        HF_ItemChild itemChild = sharedDragTexture.GetComponent<HF_ItemChild>();// dragging texture (!HF_ItemChild)
        if (itemChild)//only HF_ItemChild needs to know its item
        {
            itemChild.Item = this;

            itemChild.Id = Id;
        }
        if (ShouldDisableTexture)//if there is _dnishe, don't need to show texture (childs are hidden)
        {
            _textureToDisable.SetActive(false);
        }


        HF_InteractionController.Instance.Dragging = sharedDragTexture.GetComponent<HF_Interactable>();
    }
    //child is moved or trashed, need to hide last child
    public void OnChildDestroy()
    {
        // Some item ids play the stacking animation before the count drops, so it uses the old
        // count.
        if (HF_Constants.ItemIdsForStackAnimation.Contains(ID))
        {
            StartStackAnimation();
        }


        if (ShouldDisableTexture)
        {
            _textureToDisable.SetActive(true);
        }
        if (IsInfinite)
        {
            return;
        }
        _lastChild--;
        if (_lastChild < 0)
        {

            _lastChild = 0;//no child was devoted
        }
    }
    //item was dropped, we only need to show childTexture
    public void OnDropChild()
    {
        if (ShouldDisableTexture)
        {
            _textureToDisable.SetActive(true);//texture was hide
        }
    }
    //create dragging HF_Interactable
    public GameObject GetSharedDragTexture()
    {
        // Each call clones the child that stays in the scene; the clone is activated while the
        // template keeps its state.
        Transform findResult = transform.FindChild(_dragTexture);
        if (findResult == null)
        {
            return null;
        }
        GameObject res = Instantiate(findResult.gameObject, transform.position, Quaternion.identity) as GameObject;
        res.SetActive(true);//show dragging texture

        return res;
    }
    public override void OnSelectionActive()
    {
        if (DoNotScale())
        {
            return;
        }
        if (_scaleAllChilds || IsInfinite)
        {
            Scale.Set(Vector2.one * HF_Constants.ScaleMultiplierOnSelection);
        }
        else
        {
            // Clamped to index 0 so an empty stack still has a sprite to scale.
            int id = _lastChild - 1 < 0 ? 0 : _lastChild - 1;
            Sprites[id].transform.localScale = Vector2.one * HF_Constants.ScaleMultiplierOnSelection;
        }
    }

    public override void OnSelectionLost()
    {
        if (_scaleAllChilds || IsInfinite)
        {
            Scale.Set(Vector2.one);
        }
        else
        {
            int id = _lastChild - 1 < 0 ? 0 : _lastChild - 1;
            Sprites[id].transform.localScale = Vector2.one;
        }
    }
}
