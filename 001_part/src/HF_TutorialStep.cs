/*
 * Runs one tutorial step: Process finds the interactable the player must use, hooks the event that
 * completes the step, shows a hint cloud or the shared info window, freezes or runs the level
 * timer, switches the game to Tutorial and narrows input to the target through BlockAllExceptions.
 * When that event fires, OnEnd hides the cloud and ends at once or waits _delayAfterInteraction
 * through the auto-skip timer checked in Update. OnClearReferences undoes blocking, timer,
 * subscriptions and state, and OnActualEnd asks HF_Tutorial for the next step. The class is not a
 * MonoBehaviour, so Update and OnDestroy run only when called on it.
 */
using System;
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

[System.Serializable]
public class HF_TutorialStep
{
    /// <summary>
    /// Glow placed on _glovingPosition for info-window steps; destroyed in OnEnd and OnDestroy.
    /// </summary>
    private GameObject GlovingEffect;

    [SerializeField]
    private string _interactableID;
    [SerializeField]
    private HF_InteractableObjectType _objectType;
    [SerializeField]
    private HF_TutorialInteractionType _interactionType;
    [SerializeField]
    private float _delayAfterInteraction;
    [SerializeField]
    private string _stepTextID;
    [SerializeField]
    private Transform _anchor;
    [SerializeField]
    private HF_TutorialCloudDir _cloadArrowDir = HF_TutorialCloudDir.Down;
    
    /// <summary>
    /// Seconds after which Update ends the step by itself; 0 or less turns it off. OnEnd reuses it
    /// for the delay after an interaction.
    /// </summary>
    [SerializeField]
    private float _autoSkipTimer;
    [SerializeField]
    private bool _allowTimeFlow;
    [SerializeField]
    private bool _dontBlock;
    [SerializeField]
    private Transform _glovingPosition;
    [SerializeField]
    private bool _clockGlow;

    /// <summary>
    /// Start marks for the time property, one in real time and one in game time; both are reset in
    /// Process and OnEnd.
    /// </summary>
    private float _startTime;
    private float _startTime2;

    private HF_Interactable _interactable;

    
    private HF_TutorialCloud _tutorialCloud;

    private GameState _startState;

    /// <summary>
    /// True for every object type except HF_Arrow; such steps disable both cabin arrows' colliders
    /// in Process and re-enable them in OnActualEnd.
    /// </summary>
    private bool hideArrows { get { return _objectType != HF_InteractableObjectType.HF_Arrow; } }

    protected bool IsTutorialEnabled
    {
        get 
        {
            return HF_Constants.IsTutorialEnabled;
        }
    }

    private bool _isActive = true;

    /// <summary>
    /// Seconds since the step's start mark: game time while time runs, real time when
    /// Time.timeScale is 0, and 0 when the game is paused with time stopped, so the auto-skip
    /// cannot fire then. Started at Time.time 10 and now 13.5 gives 3.5.
    /// </summary>
    protected float time
    {
        get 
        {
            return Time.timeScale != 0
                ? (Time.time - _startTime2)
                : HF_GameController.Instance.State != GameState.Pause
                    ? (Time.realtimeSinceStartup - _startTime)
                    : 0f;
        }
    }

    public HF_TutorialInteractionType GetInteractionType()
    {
        return _interactionType;
    }

    public HF_InteractableObjectType GetObjectType()
    {
        return _objectType;
    }

    private void Start()
    {
        HF_AudioController.Play("TutorialCloudSound", false);
    }

    public void Process()
    {
        if (hideArrows)
        {
            HF_ArrowToMoveInCabin.GetArrow(true).collider.enabled = false;
            HF_ArrowToMoveInCabin.GetArrow(false).collider.enabled = false;
        }

        // Info windows always block, stop time, end right after OK and never auto-skip, whatever
        // the serialized values say.
        if (_objectType == HF_InteractableObjectType.HF_InfoWindow)
        {
            _delayAfterInteraction = 0;
            _allowTimeFlow = false;
            _dontBlock = false;
            _autoSkipTimer = 0;
            
            if(_clockGlow)
            {
                _glovingPosition = HF_UILevelTimer.Instance.transform;
            }

            if (_glovingPosition != null)
            {
                var glovingTemp = Resources.Load("FX/TutorialGloving", typeof(GameObject)) as GameObject;                                

                GlovingEffect = UnityEngine.Object.Instantiate(glovingTemp, _glovingPosition.position, Quaternion.identity) as GameObject;                
                // Keeps x and y but moves the effect to z -5000, then parents it to the target so
                // it follows it.
                GlovingEffect.transform.position = new Vector3(GlovingEffect.transform.position.x, GlovingEffect.transform.position.y, -5000f);
                GlovingEffect.transform.parent = _glovingPosition;

                if (_clockGlow)
                {
                    GlovingEffect.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
                else
                {
                    GlovingEffect.transform.localScale = Vector3.one;
                }

                
            }
        }
        else if (_objectType == HF_InteractableObjectType.HF_Arrow)
        {
            // Only the ids "up" and "down" pick an arrow; any other id leaves _interactable null,
            // so nothing is added to the exceptions.
            if (_interactableID == "up")
            {
                _interactable = HF_ArrowToMoveInCabin.GetArrow(true);
            }
            else if (_interactableID == "down")
            {
                _interactable = HF_ArrowToMoveInCabin.GetArrow(false);
            }
        }
        else
        {
            if (_interactionType == HF_TutorialInteractionType.Dragging)
            {
                // A drag step lets every registered interactable through, so the dragged item can
                // reach a drop target; the trash rule at the end of Process can take trash back
                // out.
                HF_InteractionController.Instance.BlockAllExceptions.AddRange(HF_Interactable.Interactables);
            }
            _interactable = HF_InteractableManager.Instance.GetById(_objectType, _interactableID);
        }

        // Events are hooked before the pause check below, so they stay hooked when the step
        // returns early.
        OnSubscriptions(true);

        PreloadCloud();

        // When the game is paused the step defers to the tutorial's CritEnd and does not show,
        // freeze the timer or change state, with or without a cloud.
        if (HF_GameController.Instance && HF_GameController.Instance.State == GameState.Pause) {
            if (HF_Tutorial.Instance) HF_Tutorial.Instance.CritEnd();
            return;
        }

        if (_tutorialCloud != null)
        {
            _tutorialCloud.Show();

            if (_objectType != HF_InteractableObjectType.HF_InfoWindow)
            {
                _tutorialCloud.transform.position = _anchor.position;
            }
            else
            {
                // The info window starts from a fixed point and is shifted by the anchor's x/y
                // offset from its parent: an anchor at (3, 2) under a parent at (1, 1) shifts it
                // by (2, 1).
                _tutorialCloud.transform.position = HF_Constants.TutorialInfoWindowZeroPos;
                if (_anchor != null)
                {
                    _tutorialCloud.transform.position += new Vector3(
                        _anchor.position.x - _anchor.parent.position.x,
                        _anchor.position.y - _anchor.parent.position.y,
                        0f);
                }
            }
        }

        if (HF_UILevelTimer.Instance)
        {
            if (_allowTimeFlow)
            {
                HF_UILevelTimer.Instance.Unfreeze();
            }
            else
            {
                HF_UILevelTimer.Instance.Freeze();
            }
        }

        // Recorded before switching, so the end of the step can put back the previous state.
        _startState = HF_GameController.Instance.State;
        HF_GameController.Instance.State = GameState.Tutorial;
        _startTime = Time.realtimeSinceStartup;
        _startTime2 = Time.time;
        if (_interactable != null)
        {
            HF_InteractionController.Instance.BlockAllExceptions.Add(_interactable);
            // Combined steps also let the tutorial's current order through.
            if (_objectType == HF_InteractableObjectType.HF_Combined)
            {
                HF_InteractionController.Instance.BlockAllExceptions.Add(HF_Tutorial.Instance.CurrentOrder);
            }
        }

        // For a drag whose target is not trash, when the next step is not about trash either,
        // active trash objects are removed from the exceptions so they stay blocked.
        if(_interactionType == HF_TutorialInteractionType.Dragging &&
            HF_Trash.Instance != null && 
            !HF_Tutorial.Instance.IsNextA(HF_InteractableObjectType.HF_Trash) &&
            _objectType != HF_InteractableObjectType.HF_Trash)
        {
            HF_InteractionController.Instance.BlockAllExceptions.RemoveAll(t => t != null && t.gameObject.activeSelf && t as HF_Trash != null);
        }
    }

    private void PreloadCloud()
    {
        // Runs only once per step, and only when an anchor is set or the step is an info window,
        // which needs none.
        if (_tutorialCloud == null && (_anchor != null || _objectType == HF_InteractableObjectType.HF_InfoWindow))
        {
            // The info window is the shared scene instance, with x and y zeroed and z kept; hint
            // steps instead create a new cloud from the prefab under the tutorial object.
            if (_objectType == HF_InteractableObjectType.HF_InfoWindow)
            {
                _tutorialCloud = HF_UITutorialInfoWindow.Instance;
                _tutorialCloud.transform.position = new Vector3(
                    0,
                    0,
                    _tutorialCloud.transform.position.z);
            }
            else
            {
                _tutorialCloud = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Tutorial/TutorialHintCloud", typeof(GameObject)), _anchor.position, Quaternion.identity)).GetComponent<HF_TutorialCloud>();

                _tutorialCloud.transform.parent = HF_Tutorial.Instance.transform;
                _tutorialCloud.transform.position = _anchor.position;
                // Dir is set before SetText because ScaleSprite, run by SetText, sizes and places
                // the sprite by Dir; the arrow child is shown in the cloud's Start, which Unity
                // runs later.
                _tutorialCloud.Dir = _cloadArrowDir;
            }

            _tutorialCloud.SetText(_stepTextID);
        }
    }

    /// <summary>
    /// Repeated calls with the current state do nothing; a step starts active.
    /// </summary>
    public void SetActive(bool state)
    {
        if (_isActive == state)
            return;
        _isActive = state;
        // Throws if no cloud was created, which happens when a hint step has no _anchor.
        _tutorialCloud.Visible = state;
    }

    /// <summary>
    /// The auto-skip timer also carries the delay after an interaction; it waits while the UI shows
    /// the pause screen.
    /// </summary>
    public void Update()
    {
        if (_autoSkipTimer > 0)
        {
            if (time > _autoSkipTimer && HF_UIController.Instance.CurrentState != HF_UIScreenState.Pause)
            {
                OnActualEnd();
                return;
            }
        }
    }

    private void OnInteraction()
    {
        OnEnd();
    }

    /// <summary>
    /// Runs on any drop or unpause during a drag step; when the tutorial allows undoing the
    /// previous step, this step is cleared and the tutorial steps back.
    /// </summary>
    private void OnDropped()
    {
        if (HF_Tutorial.Instance == null || !HF_Tutorial.Instance.IsPreviousAcceptableToUndo())
            return;
        OnClearReferences();
        HF_Tutorial.Instance.OnUndo();
    }

    public void OnEnd()
    {
        if(GlovingEffect)
        { 
            GameObject.Destroy(GlovingEffect);
        }

        if (_tutorialCloud != null)
        {
            _tutorialCloud.Hide();
        }
        // With a delay, the step is unhooked now so the interaction cannot fire twice, the timer
        // runs, and the auto-skip restarts with the delay: 1.5 ends the step 1.5 s of game time
        // later through Update.
        if (_delayAfterInteraction > 0)
        {
            if (HF_UILevelTimer.Instance)
            {
                HF_UILevelTimer.Instance.Unfreeze();
            }
            _startTime = Time.realtimeSinceStartup;
            _startTime2 = Time.time;
            _autoSkipTimer = _delayAfterInteraction;
            OnClearReferences();
        }
        else
        {
            OnActualEnd();
        }
    }

    private void OnActualEnd()
    {
        OnClearReferences();

        if (hideArrows)
        {
            HF_ArrowToMoveInCabin.GetArrow(true).collider.enabled = true;
            HF_ArrowToMoveInCabin.GetArrow(false).collider.enabled = true;
        }

        HF_Tutorial.Instance.OnNextStep();
    }

    

    private void OnClearReferences()
    {
        if (HF_InteractionController.Instance != null)
        {
            // BlockAll returns to the tutorial's saved value; the exceptions are kept when the
            // next step is a drag.
            HF_InteractionController.Instance.BlockAll = HF_Tutorial.Instance.BlockAllBeforeStart;
            if(!HF_Tutorial.Instance.IsNextIsDragging())
                HF_InteractionController.Instance.BlockAllExceptions.Clear();
        }

        if (HF_UILevelTimer.Instance)
        {
            HF_UILevelTimer.Instance.Unfreeze();
        }
        if (_tutorialCloud != null)
        {
            _tutorialCloud.Hide();
        }
        OnSubscriptions(false);
        OnRestoreDefaultState();
    }
    
    /// <summary>
    /// Chooses events by object type first, then by interaction type; subscribe and unsubscribe
    /// follow the same branches, so unhooking removes what Process hooked while _interactable is
    /// unchanged. Info windows end on OK, order clouds on a new order, others on click, successful
    /// drag or cooking.
    /// </summary>
    private void OnSubscriptions(bool subscribe)
    {
        if (_objectType == HF_InteractableObjectType.HF_InfoWindow)
        {
            if (subscribe)
            {
                if (HF_UITutorialInfoWindow.Instance)
                {
                    HF_UITutorialInfoWindow.Instance.OnOk += OnInteraction;
                }
            }
            else
            {
                if (HF_UITutorialInfoWindow.Instance)
                {
                    HF_UITutorialInfoWindow.Instance.OnOk -= OnInteraction;
                }
            }
        }
        else if (_objectType == HF_InteractableObjectType.HF_OrderCloud || _objectType == HF_InteractableObjectType.HF_OrderCloudAlarm)
        {
            if (subscribe)
            {
                if(HF_OrdersController.Instance)
                {
                    HF_OrdersController.Instance.OnNewOrder += OnInteraction;
                }
            }
            else
            {
                if (HF_OrdersController.Instance)
                {
                    HF_OrdersController.Instance.OnNewOrder -= OnInteraction;
                }
            }
        }
        else if (_interactionType == HF_TutorialInteractionType.Click)
        {
            if (subscribe)
            {
                if (_interactable != null)
                {
                    _interactable.OnClick += OnInteraction;
                }
            }
            else
            {
                if (_interactable != null)
                {
                    _interactable.OnClick -= OnInteraction;
                }

            }
        }
        else if (_interactionType == HF_TutorialInteractionType.Dragging)
        {
            if (subscribe)
            {
                if(HF_InteractionController.Instance)
                {
                    HF_InteractionController.Instance.OnDrop += OnDropped;
                }
                if(HF_GameController.Instance)
                {
                    HF_GameController.Instance.OnUnpause += OnDropped;
                }
                if (_interactable != null)
                {
                    _interactable.OnDraggingSuccess += OnInteraction;
                }
            }
            else
            {
                if (HF_InteractionController.Instance)
                {
                    HF_InteractionController.Instance.OnDrop -= OnDropped;
                }
                if (HF_GameController.Instance)
                {
                    HF_GameController.Instance.OnUnpause -= OnDropped;
                }
                if (_interactable != null)
                {
                    _interactable.OnDraggingSuccess -= OnInteraction;
                }

            }
        }
        else if (_interactionType == HF_TutorialInteractionType.Cooked)
        {
            if (subscribe)
            {
                if (_interactable != null)
                {
                    _interactable.OnCooked += OnInteraction;
                }
            }
            else
            {
                if (_interactable != null)
                {
                    _interactable.OnCooked -= OnInteraction;
                }

            }
        }
    }

    private bool _isQuitting;
    private void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    public void OnDestroy()
    {
        if(GlovingEffect)
        { 
            GameObject.Destroy(GlovingEffect);
        }

        // While the application quits or the location is torn down, only the handlers are removed;
        // hiding and restoring state are skipped.
        if (_isQuitting || HF_GameController.Instance.isDestroyingLocation)
        {
            OnSubscriptions(false);
            return;
        }

        if (_tutorialCloud != null)
        {
            _tutorialCloud.Hide();
        }

        OnClearReferences();
    }

    private void OnRestoreDefaultState()
    {
        // A step started while an earlier step had set Tutorial returns to Game instead of staying
        // in Tutorial; a paused game is left in Pause.
        if (_startState == GameState.Tutorial)
            _startState = GameState.Game;
        if (HF_GameController.Instance != null && HF_GameController.Instance.State != GameState.Pause)
        {
            HF_GameController.Instance.State = _startState;
        }
    }

    public bool IsAlarm()
    {
        return _objectType == HF_InteractableObjectType.HF_OrderCloudAlarm;
    }
}
