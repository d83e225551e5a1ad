/*
 * Acts as a refill button for HF_SwedenGlassFiller machines: a click calls Refill on each filler
 * whose object and parent are active, and plays animation, particles and sound only when at least
 * one of them was not full. DoNotScale is true when no such filler has room, and selection then
 * skips the highlight. CheckForHiding hides the button, or matching children, for a given ID.
 */
using UnityEngine;
using System.Linq;
using HF_Utilities;

public class HF_SwedenDrinkRefill : HF_Interactable
{
    public string Id;
    [SerializeField]
    string[] _additionalIds;

    [SerializeField]
    private AudioClip OnRefillSound;

    public HF_SwedenGlassFiller[] MachinesToReplenish;
    public override string ID { get { return Id; } }

    /// <summary>
    /// False when any active filler with an active parent is not full; an empty array gives true.
    /// </summary>
    public override bool DoNotScale()
    {
        var result = true;

        for (int i = 0; i < MachinesToReplenish.Length; i++)
        {
            if (MachinesToReplenish[i] != null 
                && MachinesToReplenish[i].gameObject.activeSelf
                && MachinesToReplenish[i].transform.parent.gameObject.activeSelf
                && !MachinesToReplenish[i].IsFull())
                result = false;
        }

        return result;
    }

    public override void OnInteraction()
    {
        FireOnClick();

        bool refilled = false;
        for (int i = 0; i < MachinesToReplenish.Length; i++)
        {
            if (MachinesToReplenish[i] != null 
                && MachinesToReplenish[i].gameObject.activeSelf
                && MachinesToReplenish[i].transform.parent.gameObject.activeSelf)
            {
                // Refill is called on full fillers too; only not-full ones count towards the
                // effects.
                if (!MachinesToReplenish[i].IsFull())
                    refilled = true;

                MachinesToReplenish[i].Refill();
            }
        }
        if (refilled)
        {
            if (Anim && !Anim.isPlaying)
                Anim.Play();

            // Emitters are switched off and turned back on two seconds later by
            // StartEmittingParticle.
            if (emitters.Length != 0)
            {
                foreach (var e in emitters)
                    e.emit = false;
                
                Invoke("StartEmittingParticle", 2);
            }

            HF_Particles.SpawnUnderMouse("RefillParticle");

            if (OnRefillSound != null)
                HF_AudioController.Play(OnRefillSound);
        }
    }

    /// <summary>
    /// Used to hide drink refill btn, if that order was completed with this
    /// </summary>
    /// <param name="toHideId"></param>
    public void CheckForHiding(string toHideId)
    {
        // Hides the button itself on an ID match; children named after the ID are hidden only when
        // it is also listed in _additionalIds.
        if (Id == toHideId)
            gameObject.SetActive(false);

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child && child.name == toHideId && _additionalIds.Contains(toHideId))
                child.gameObject.SetActive(false);
        }
    }

    [SerializeField]
    private ParticleEmitter[] emitters;

    private void StartEmittingParticle()
    {
        foreach (var e in emitters)
            e.emit = true;
    }

    public override void OnSelectionActive()
    {
        if (!DoNotScale())
            base.OnSelectionActive();
        else
            OnSelectionLost();
    }

    /// <summary>
    /// A press on any child counts as a click; the base OnChildDown is not called.
    /// </summary>
    public override void OnChildDown(GameObject child)
    {
        OnInteraction();
    }

    void OnDestroy()
    {
        // Cancels pending Invoke calls such as StartEmittingParticle.
        CancelInvoke();
        base.OnDestroy();
    }

}
