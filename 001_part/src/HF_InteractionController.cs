/*
 * Singleton that turns pointer input into hover, click and drag-and-drop on HF_Interactable
 * objects. Each Update raycasts from the pointer to find the interactable beneath it, moves the
 * hover highlight from the old target to the new one, and calls OnDown on a press. A drag-type
 * target then assigns itself to Dragging, which records its start position and pickup offset.
 * While dragging, the object follows the pointer at DraggingZ. On release the target's
 * OnInteraction decides whether the drop is taken; if not, the item returns to its start. Level
 * end and the back button both cancel a drag in progress through handlers subscribed in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HF_InteractionController : MonoBehaviour
{
    private Camera _UICamera;
    private Ray _ray;
    private RaycastHit _hitInfo;

    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    private HF_Interactable _dragging;

    public float DraggingZ = 0;

    public float _draggingOffset = 0;
    private float maxIInteractiveCheckDelay = 10f;
    private float nextInteractiveCheckDelay;

    private Vector3 _startPosition;

    private HF_Interactable _lastSelectedInteractable;
    private HF_Interactable maybeInteractable;

    /// <summary>
    /// When true with an empty exception list, Update does nothing at all. With entries, only those
    /// objects or their redirect children can be hit.
    /// </summary>
    internal bool BlockAll = false;
    internal List<HF_Interactable> BlockAllExceptions = new List<HF_Interactable>();
    public System.Action OnDrop;

    /// <summary>
    /// Extra upward shift used during drags: in pixels for the raycast, and converted to world
    /// units for placing the object.
    /// </summary>
    private float TouchDraggingOffsetPixels = 0;
    private float TouchDraggingOffsetMeters = 0;

    public static HF_InteractionController Instance
    {
        get;
        private set;
    }

    private void Awake ()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Stopping coroutines here means a pending wereDragging reset will not run.
        StopAllCoroutines ();
        Instance = null;
        if (HF_LevelController.Instance)
        {
            HF_LevelController.Instance.OnLevelEnded -= OnLevelEnd;
        }
        if (HF_UIController.Instance)
        {
            HF_UIController.Instance.OnBackButtonPressed -= OnBackButton;
        }
    }

    //======================================================
    public HF_Interactable Dragging
    {
        get
        {
            return _dragging;
        }
        set
        {
            _dragging = value;
            // Unity's bool conversion treats destroyed objects as null.
            if (_dragging)
            {
                HF_AudioController.Play ("all_grab", false);
                // Saved for CancelDragging, which puts the item back here after a refused drop or
                // a cancel.
                _startPosition = _dragging.transform.position;
                var sprite = _dragging.GetComponent<tk2dSprite>();
                if (sprite)
                {
                    // Half the sprite's scaled height. For example, a bounds height of 40 with
                    // localScale.y 1.5 gives 40 × 1.5 × 0.5 = 30. This value is added both to the
                    // raycast probe position and to the dragged object's position.
                    _draggingOffset = (sprite.GetBounds().size.y) * _dragging.transform.localScale.y * bottomOffsetCoeff;
                }
                _dragging.CheckForParticlesOnDrag(true);
            }
            else
            {
                _draggingOffset = 0;
            }
        }
    }

    float bottomOffsetCoeff
    {
        get
        {
            return 0.5f;
        }
    }

    public bool IsDragging
    {
        get
        {
            return Dragging == null ? false : true;
        }
    }

    private void Start()
    {
        _UICamera = Camera.main;
        if (HF_UIController.Instance)
        {
            HF_UIController.Instance.OnBackButtonPressed += OnBackButton;
        }
        if (HF_LevelController.Instance)
        {
            HF_LevelController.Instance.OnLevelEnded += OnLevelEnd;
        }
    }

    public void OnLevelEnd()
    {
        if (Dragging)
        {
            // Unlike OnBackButton, this also turns the dragged item's particles back on.
            Dragging.CheckForParticlesOnDrag(false);
        }
        if (Dragging)
        {
            Dragging.OnDropped ();
        }

        // Returns the item to its start position before the collider is restored and the reference
        // is cleared.
        CancelDragging ();

        if (Dragging && Dragging.collider)
		{
			Dragging.collider.enabled = true;
        }
		Dragging = null;

    }

    public void OnBackButton()
    {
        if (Dragging == null)
        {
            return;
        }
        Dragging.OnDropped ();
        CancelDragging ();
        if (Dragging.collider)
        {
            Dragging.collider.enabled = true;
        }
        Dragging = null;
    }

    private void Update ()
    {
        // This check comes before any input is read, so a drag in progress neither moves nor ends
        // while everything is blocked.
        if (BlockAll && (BlockAllExceptions == null || BlockAllExceptions.Count == 0))
        {
            return;
        }
        // Uses the target found on the previous frame, before this frame's raycast replaces it.
        // For example, 320 dpi with TouchOffset 0.2 gives 64 pixels, which is 0.64 world units at
        // 100 pixels per meter. The values stay as last set when nothing is under the pointer.
        if (maybeInteractable != null)
        {
            TouchDraggingOffsetPixels = Screen.dpi * maybeInteractable.TouchOffset;
            TouchDraggingOffsetMeters = TouchDraggingOffsetPixels / tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;
        }

        var pos = AInput.ScreenPos(true);
        if (!IsDragging)
        {
            // Clearing Dragging resets _draggingOffset, so this probe normally sits right at the
            // pointer. While dragging, the probe is shifted by the touch offset instead.
            maybeInteractable = GetInteractableAt(AInput.ScreenPos(false) + new Vector3(0, _draggingOffset, 0));
        }
        else
        {
            maybeInteractable = GetInteractableAt(AInput.ScreenPos(false) + new Vector3(0, TouchDraggingOffsetPixels, 0));
        }
        if (maybeInteractable != null)
        {
            // The previous target is told it lost selection before the new one is stored.
            if (_lastSelectedInteractable != null && maybeInteractable != _lastSelectedInteractable)
            {
                _lastSelectedInteractable.OnSelectionLost();
            }
            _lastSelectedInteractable = maybeInteractable;
            // Highlighting is only requested while dragging, so it marks possible drop targets.
            if (IsDragging)
            {
                maybeInteractable.OnSelectionActive();
            }
            // A drag-type target sets Dragging inside OnDown, so the drag block below already runs
            // in this same frame.
            if (AInput.Down() && !IsDragging)
            {
                maybeInteractable.OnDown();
            }
        }
        else if (_lastSelectedInteractable)
        {
            _lastSelectedInteractable.OnSelectionLost();
            _lastSelectedInteractable = null;
        }

        if (IsDragging)
        {
            _ray = _UICamera.ScreenPointToRay(pos);

            // Follows the ray origin shifted up by both offsets, with z forced to DraggingZ.
            Dragging.transform.position = HF_Utils.WithNewZ(_ray.origin + new Vector3(0, _draggingOffset + TouchDraggingOffsetMeters, 0), DraggingZ);

            // On release, the drop is resolved once, then the collider is re-enabled and Dragging
            // is cleared.
            if (!AInput.Pressed())
            {
                if (maybeInteractable)
                {
                    // A false return is a refusal: listeners get OnDrop, and the item gets
                    // OnDropped and goes back to its start. A wrong-action sound plays when the
                    // target's ID differs from the dragged item's (HF_OrderCloud targets
                    // excepted). It also plays for an HF_Combined target with categories whose ID
                    // starts with icecream, even when the IDs match.
                    if (!maybeInteractable.OnInteraction(Dragging))
                    {
                        if (OnDrop != null)
                        {
                            OnDrop();
                        }
                        Dragging.CheckForParticlesOnDrag(false);
                        Dragging.OnDropped();
                        CancelDragging();
                        if (maybeInteractable is HF_Interactable)
                        {
                            if (maybeInteractable is HF_Combined
                                && (maybeInteractable.ID != Dragging.ID || maybeInteractable.ID.StartsWith("icecream"))
                                && (maybeInteractable as HF_Combined).Categories.Length > 0)
                            {
                                HF_AudioController.Instance.WrongAction();
                            }
                            else if (maybeInteractable.ID != Dragging.ID && !(maybeInteractable is HF_OrderCloud))
                            {
                                HF_AudioController.Instance.WrongAction();
                            }
                        }
                    }
                    else if (maybeInteractable is HF_Trash)
                    {
                        if (OnDrop != null)
                        {
                            OnDrop();
                        }
                    }
                }
                else
                {
                    // Releasing over nothing is handled like a refused drop, but without the
                    // wrong-action sound.
                    if (OnDrop != null)
                    {
                        OnDrop();
                    }
                    Dragging.CheckForParticlesOnDrag(false);
                    if (Dragging)
                    {
                        Dragging.OnDropped();
                    }
                    CancelDragging ();
                }
                if (Dragging.collider)
                {
                    Dragging.collider.enabled = true;
                }
                Dragging = null;
            }
        }
    }
    
    private void CancelDragging()
    {
        if (Dragging)
        {
            Dragging.transform.position = _startPosition;
        }
        // Set on every cancel and cleared 0.5 s of real time later, so pauses or timeScale changes
        // do not shorten the window. If this object is inactive, no coroutine starts and the flag
        // stays set.
        wereDragging = true;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CancelWereDragging(0.5f));
        }
    }
    
    public bool wereDragging = false;
    private IEnumerator CancelWereDragging(float delay)
    {
        var endDelayTime = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < endDelayTime)
        {
            yield return null;
        }
        wereDragging = false;
    }

    private HF_Interactable GetInteractableAt(Vector3 position)
    {
        HF_Interactable result = null;
        _ray = _UICamera.ScreenPointToRay (position);

        // Only colliders on _layerMask within 20000 units count. The hit object may have no
        // HF_Interactable, in which case the result is null, the same as no hit.
        if (Physics.Raycast (_ray, out _hitInfo, 20000f, _layerMask))
        {
            if (_hitInfo.collider != null)
            {
                result = _hitInfo.collider.gameObject.GetComponent<HF_Interactable>();
                // With BlockAll and exceptions, a hit passes only if it is listed, or if it is an
                // HF_RedirectClickToParent whose parent's interactable is listed; all other hits
                // become null.
                if (BlockAll && BlockAllExceptions != null && BlockAllExceptions.Count > 0)
                {
                    if (BlockAllExceptions.Contains(result))
                    {
                        return result;
                    }
                    if (result is HF_RedirectClickToParent)
                    {
                        if (BlockAllExceptions.Contains(result.transform.parent.GetComponent<HF_Interactable>()))
                        {
                            return result;
                        }
                    }
                    return null;
                }
            }
        }
        return result;
    }
}
