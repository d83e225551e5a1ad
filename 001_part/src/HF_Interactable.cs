/*
 * Base component for objects the player can click or drag, and for the callbacks that
 * HF_InteractionController drives on them. Each instance registers itself in a static list in
 * Awake and leaves it in OnDestroy, which lets ClearAll destroy all of them at once. Awake also
 * picks a hover scale factor from the largest sprite extent. OnSelectionActive and OnSelectionLost
 * apply and undo that factor through an HF_Scale that is found or added lazily. OnDown either runs
 * OnInteraction at once for single-click items or hands the object to the controller as the
 * dragged item. The virtual hooks return neutral defaults for subclasses to override.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class HF_Interactable : HF_Entity
{
    /// <summary>
    /// Shared by all instances. Entries are added in Awake and removed in OnDestroy, so the list
    /// holds live interactables plus any whose destruction is still pending.
    /// </summary>
    public static List<HF_Interactable> Interactables = new List<HF_Interactable>();

    public HF_InteractionType Interaction;

    [SerializeField] private float _scaleOnBecameImage = 1;
    [SerializeField] protected Vector3 offsetOnBecameImage = Vector3.zero;
    [SerializeField] private Vector3 AltOffsetOnBecameImage = Vector3.zero;
    [SerializeField]
    private bool useOtherCoordForLeftImage = false;

    /// <summary>
    /// Captured once in Awake, including inactive children; CheckForParticlesOnDrag and
    /// OnBecameImage work on these arrays.
    /// </summary>
    private ParticleEmitter[] particle_emitters;
    private ParticleRenderer[] particle_renderers;
    public bool disableParticlesOnDrag = true;

    /// <summary>
    /// The hover scale factor is fixed in Awake; with the current constant it lies between 1.0255
    /// and 1.102.
    /// </summary>
    private float _scaleMultiplier;
    public float TouchOffset = 0.2f;
    private HF_Scale _scale;
    private HF_Animations _anim;

    public Action OnDraggingSuccess = null;

    public Action OnClick = null;

    public Action OnCooked = null;

    protected virtual void Awake()
    {
        Interactables.Add(this);

        particle_emitters = gameObject.GetComponentsInChildren<ParticleEmitter>(true);
        particle_renderers = gameObject.GetComponentsInChildren<ParticleRenderer>(true);

        var sprites = GetComponentsInChildren<tk2dSprite>(true).ToList();
        if (GetComponent<tk2dSprite>() != null)
        {
            sprites.Add(GetComponent<tk2dSprite>());
        }
        // Tracks the single largest width or height among all sprites, in bounds units, not a sum.
        var maxSizeCoeff = 0f;
        foreach (var sprite in sprites)
        {
            if (sprite.GetBounds().size.x > maxSizeCoeff)
            {
                maxSizeCoeff = sprite.GetBounds().size.x;
            }
            if (sprite.GetBounds().size.y > maxSizeCoeff)
            {
                maxSizeCoeff = sprite.GetBounds().size.y;
            }
        }
        // Only the growth part (0.085 with the current constant) is shrunk for large sprites or
        // enlarged for small ones, then 1 is added back. For example, a largest extent of 70 takes
        // the >65 branch: 0.085 × 0.5 = 0.0425, giving 1.0425. An extent of 10 gives 1 + 0.085 ×
        // 1.2 = 1.102. Extents from 15 to 20 inclusive match no branch and keep 1.085.
        _scaleMultiplier = HF_Constants.ScaleMultiplierOnSelection - 1f;
        if (maxSizeCoeff > 100)
        {
            _scaleMultiplier *= 0.3f;
        }
        else if (maxSizeCoeff > 80)
        {
            _scaleMultiplier *= 0.4f;
        }
        else if (maxSizeCoeff > 65)
        {
            _scaleMultiplier *= 0.5f;
        }
        else if (maxSizeCoeff > 50)
        {
            _scaleMultiplier *= 0.6f;
        }
        else if (maxSizeCoeff > 40)
        {
            _scaleMultiplier *= 0.7f;
        }
        else if (maxSizeCoeff > 30)
        {
            _scaleMultiplier *= 0.8f;
        }
        else if (maxSizeCoeff > 20)
        {
            _scaleMultiplier *= 0.9f;
        }
        else if (maxSizeCoeff < 15)
        {
            _scaleMultiplier *= 1.2f;
        }
        _scaleMultiplier += 1f;
        // Reading Anim here runs its lazy getter during Awake, so PlayWhenPaused is set as soon as
        // the object wakes rather than on first use.
        var anim = Anim;//FIX UNITY BUG WITH NOT STARTING ANIM
    }

    protected virtual void OnDestroy()
    {
        Interactables.Remove(this);
    }

    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so OnDestroy's Remove does not change the
    /// list during this loop, and the list is emptied right away. Entries already destroyed fail
    /// the Unity bool check and are skipped.
    /// </summary>
    public static void ClearAll()
    {
        foreach (var i in Interactables)
        {
            if (i)
            {
                Destroy (i.gameObject);
            }
        }
        Interactables.Clear();
    }

    protected HF_Scale Scale
    {
        get
        {
            // Finds HF_Scale once and adds one if it is absent, so callers never receive null.
            if (_scale == null)
            {
                _scale = gameObject.GetComponent<HF_Scale> ();
                if (_scale == null)
                {
                    _scale = gameObject.AddComponent<HF_Scale> ();
                }
            }
            return _scale;
        }
    }

    public virtual string ID
    {
        get
        {
            return string.Empty;
        }
    }
    public virtual string IDIfEnabled
    {
        get
        {
            // Returns a blank ID when this object or its direct parent is inactive; this assumes a
            // parent transform exists, and higher ancestors are not checked.
            if (!gameObject.activeSelf || !transform.parent.gameObject.activeSelf)
            {
                return string.Empty;
            }
            return ID;
        }
    }

    //p2p
    public virtual int Prc
    {
        get
        {
            return -1;
        }
    }

    public virtual int PrcIfEnabled
    {
        get
        {
            // Unlike IDIfEnabled, this checks only this object's own active flag.
            if (!gameObject.activeSelf)
            {
                return -1;
            }
            return Prc;
        }
    }

    public HF_Animations Anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = GetComponent<HF_Animations>();
                if (_anim)//FIX UNITY BUG WITH NOT STARTING ANIM
                {
                    _anim.PlayWhenPaused = false;
                }
            }
            return _anim;
        }
    }

    public void CheckForParticlesOnDrag (bool isDragging)
    {
        if (!disableParticlesOnDrag)
        {
            return;
        }
        if (particle_emitters != null && particle_emitters.Length > 0)
        {
            foreach (var particle_emitter in particle_emitters)
            {
                // Skips emitters destroyed since Awake.
                if (!particle_emitter)
                {
                    continue;
                }
                particle_emitter.enabled = !isDragging;
                if (isDragging)
                {
                    // Clearing the live particles as well as stopping emission removes particles
                    // already emitted instead of letting them finish.
                    particle_emitter.ClearParticles();
                    particle_emitter.emit = false;
                }
                else
                {
                    particle_emitter.emit = true;
                }
            }
        }
        if (particle_renderers != null && particle_renderers.Length > 0)
        {
            foreach (var particle_renderer in particle_renderers)
            {
                if (particle_renderer)
                {
                    particle_renderer.enabled = !isDragging;
                }
            }
        }
    }

    public virtual void OnDown()
    {
        if (Interaction == HF_InteractionType.SingleClick)
        {
            OnInteraction();
        }
        else
        {
            // Turning the collider off stops the controller's raycast from hitting the dragged
            // object itself, so it finds the target below. The controller turns the collider back
            // on when the drag ends.
            collider.enabled = false;
            HF_InteractionController.Instance.Dragging = this;
        }
    }

    public virtual bool DoNotScale()
    {
        // True while any object is being dragged, not just this one.
        if (HF_InteractionController.Instance.Dragging != null)
        {
            return true;
        }
        return false;
    }

    //executes when user clicks on an interaction (non draggable), overload can used to implement custom behaviour
    public virtual void OnInteraction()
    {
    }

    //executes when user starts dragging an interactable above another interactable, overload can used to implement custom behaviour
    public virtual bool OnInteraction(HF_Interactable dropped)
    {
        // Returning false refuses the drop, and the controller then sends the dragged item back to
        // where it was picked up.
        return false;
    }

    public virtual void OnDropped()
    {
    }

    public virtual void OnTrash()
    {
        // AddPointsOnTrash runs before the object is destroyed.
        AddPointsOnTrash();
        Destroy(gameObject);
    }

    protected virtual void AddPointsOnTrash()
    {
        HF_AudioController.Play("new_trash_can", false);
    }

    public virtual void OnChildDown(GameObject child)
    {
    }

    public virtual bool OnSelectionOver(HF_Interactable couldBeDropped)
    {
        return false;
    }

    public virtual void OnSelectionActive()
    {
        if (DoNotScale())
        {
            return;
        }
        // Scales from StartValue rather than the current value, so repeated calls while hovering
        // do not compound.
        Scale.Set(Scale.StartValue * _scaleMultiplier);
    }

    public virtual void OnSelectionLost()
    {
        Scale.Set(Scale.StartValue);
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// A positive t returns the offset unchanged. Zero or a negative t mirrors x, taking the values
    /// from AltOffsetOnBecameImage when useOtherCoordForLeftImage is set. For example, an offset of
    /// (2, 1, 0) with t = -1 gives (-2, 1, 0).
    /// </summary>
    public Vector3 GetOffset(int t)
    {
        if (t > 0)
            return new Vector3(offsetOnBecameImage.x, offsetOnBecameImage.y, offsetOnBecameImage.z);
        else
        {
            if (!useOtherCoordForLeftImage)
            {
                return new Vector3(-offsetOnBecameImage.x, offsetOnBecameImage.y, offsetOnBecameImage.z);
            }
            else
            {
                return new Vector3(-AltOffsetOnBecameImage.x, AltOffsetOnBecameImage.y, AltOffsetOnBecameImage.z);
            }
        }
    }

    /// <summary>
    /// Turns the object into a static picture. It removes every collider so raycasts cannot hit it,
    /// and shrinks it (the default _scaleOnBecameImage of 1 gives 0.6 on both axes). It then
    /// deletes the emitter GameObjects and removes this component, which also takes it out of
    /// Interactables.
    /// </summary>
    public void OnBecameImage(bool hasSecond = false, bool isSecond = true)
    {
        Collider[] colliders = GetComponents<Collider>();
        foreach (var col in colliders)
        {
            Destroy (col);
        }

        Scale.Value = Vector2.one * HF_Constants.ScaleMultiplierOnBecameImage * _scaleOnBecameImage;

        foreach (var particle_emitter in particle_emitters)
        {
            if (particle_emitter != null)
            {
                Destroy(particle_emitter.gameObject);
            }
        }

        Destroy(this);
    }

    public virtual void FireOnDraggingSuccess()
    {
        if (OnDraggingSuccess != null)
        {
            OnDraggingSuccess();
        }
    }

    public virtual void FireOnCooked()
    {
        if (OnCooked != null)
        {
            OnCooked();
        }
    }

    public virtual void FireOnClick()
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }

    /// <summary>
    /// The base version just fires this object's own callback; overrides may forward it elsewhere.
    /// </summary>
    public virtual void FireParentOnDraggingSuccess()
    {
        FireOnDraggingSuccess();
    }

    public void OnFailInteraction()
    {
        // Spawns the game controller's fail effect at the pointer; nothing else changes.
        HF_Particles.SpawnUnderMouse (HF_GameController.Instance.FailUsingEffect);
    }
}
