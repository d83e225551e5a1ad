/*
 * Acts as a refill point that, when clicked directly or through a child, calls Refill on every
 * linked item, machine and spawner that is active along with its parent. It also calls Unrefresh
 * on linked items and Refresh on linked pots. Feedback plays only if at least one refilled target
 * was not full beforehand: the animation, the particle emitters being paused for two seconds, a
 * particle under the mouse, and the sound. DoNotScale applies the same active and full test to
 * decide whether selection highlights the object. CheckForHiding hides the object or some of its
 * named children.
 */
using UnityEngine;
using System.Linq;

[AddComponentMenu("Happy Flight/Interactable/Refill")]
public class HF_Refill : HF_Interactable
{
	public string Id;
	/// <summary>
	/// Names of children that CheckForHiding may hide.
	/// </summary>
	[SerializeField]
	private string[] _additionalIds;

	public HF_Item[] ItemsToReplenish;
	public HF_Item[] ItemsToUnreplenish;
	public HF_Pot[] PotsToReplenish;
    public HF_Spawner[] SpawnersToReplenish;
    public HF_Machine[] MachinesToReplenish;

	[SerializeField]
	private AudioClip OnRefillSound;
    [SerializeField]
    private ParticleEmitter[] emitters;

	#region HF_INTERACTABLE
	public override string ID
	{
		get { return Id; }
	}
    #endregion

    /// <summary>
    /// Returns true unless some target that is active, whose parent is also active, is not full.
    /// For example, one empty machine among full items gives false. Pots and items to unreplenish
    /// are not counted, and each checked target needs a parent transform.
    /// </summary>
    public override bool DoNotScale()
    {
        bool toReturn = true;
        for (int i = 0; i < ItemsToReplenish.Length; i++)
        {
            if (ItemsToReplenish[i] != null && ItemsToReplenish[i].gameObject.activeSelf && ItemsToReplenish[i].transform.parent.gameObject.activeSelf && !ItemsToReplenish[i].IsFull())
            {
                toReturn = false;
            }
        }

        for (int i = 0; i < MachinesToReplenish.Length; i++)
        {
            if (MachinesToReplenish[i] != null && MachinesToReplenish[i].gameObject.activeSelf && MachinesToReplenish[i].transform.parent.gameObject.activeSelf && !MachinesToReplenish[i].IsFull())
            {
                toReturn = false;
            }
        }

        for (int i = 0; i < SpawnersToReplenish.Length; i++)
        {
            if (SpawnersToReplenish[i] != null && SpawnersToReplenish[i].gameObject.activeSelf && SpawnersToReplenish[i].transform.parent.gameObject.activeSelf && !SpawnersToReplenish[i].IsFull())
            {
                toReturn = false;
            }
        }
        return toReturn;
    }

	public override void OnInteraction()
    {
		FireOnClick();

	    // Becomes true only if some active target was not yet full.
	    bool response = false;
        
	    for (int i = 0; i < ItemsToReplenish.Length; i++)
        {
            if (ItemsToReplenish[i] != null && ItemsToReplenish[i].gameObject.activeSelf && ItemsToReplenish[i].transform.parent.gameObject.activeSelf)
            {
                // Fullness is read before Refill so the result reflects the state before this
                // click; Refill is still called on full targets.
                if (!ItemsToReplenish[i].IsFull())
                    response = true;
                ItemsToReplenish[i].Refill();
            }
        }

	    for(int i = 0; i < MachinesToReplenish.Length; i++)
	    {
	        if (MachinesToReplenish[i] != null && MachinesToReplenish[i].gameObject.activeSelf && MachinesToReplenish[i].transform.parent.gameObject.activeSelf)
	        {
	            if (!MachinesToReplenish[i].IsFull())
	                response = true;
	            MachinesToReplenish[i].Refill();
	        }
	    }

        for (int i = 0; i < SpawnersToReplenish.Length; i++)
        {
            if (SpawnersToReplenish[i] != null && SpawnersToReplenish[i].gameObject.activeSelf && SpawnersToReplenish[i].transform.parent.gameObject.activeSelf)
            {
                if (!SpawnersToReplenish[i].IsFull())
                    response = true;
                SpawnersToReplenish[i].Refill();
            }
        }
        // animation
        if (response)
        {
            if (Anim && !Anim.isPlaying)
            {
                Anim.Play(false, true);
            }
            // Emitters are switched off and turned back on by StartEmittingParticle, found by
            // name, two seconds later.
            if (emitters.Length > 0)
            {
                foreach (ParticleEmitter emitter in emitters)
                {
                    emitter.emit = false;
                }
                Invoke("StartEmittingParticle", 2f);
            }
            HF_Particles.SpawnUnderMouse("RefillParticle");
            if (OnRefillSound != null)
                HF_AudioController.Play(OnRefillSound, false);
        }
        // !animation
	     
        for(int i = 0; i < ItemsToUnreplenish.Length; i++)
        {
            if (ItemsToUnreplenish[i] != null && ItemsToUnreplenish[i].gameObject.activeSelf)
            {
                ItemsToUnreplenish[i].Unrefresh();
            }
        }

	    for (int i = 0; i < PotsToReplenish.Length; i++)
	    {
	        if (PotsToReplenish[i] != null && PotsToReplenish[i].gameObject.activeSelf)
	        {
	            // Called with no argument, so the whole stock of each pot is restored.
	            PotsToReplenish[i].Refresh();
	        }
	    }
	}

	/// <summary>
	/// Hides the whole object when its Id matches. A child is hidden only if its name matches and
	/// the id is listed in _additionalIds, and both can happen in one call.
	/// </summary>
	public void CheckForHiding(string toHideId)
	{
		if (Id == toHideId)
			gameObject.SetActive(false);

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tran = transform.GetChild(i);
            if (tran && tran.name == toHideId && _additionalIds.Contains(toHideId))
                tran.gameObject.SetActive(false);
        }
	}

    private void StartEmittingParticle()
    {
        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.emit = true;
        }
    }

    public override void OnSelectionActive()
    {
        // When there is nothing to refill, OnSelectionLost is called so the object returns to
        // normal scale instead of highlighting.
        if (!DoNotScale())
            base.OnSelectionActive();
        else
            this.OnSelectionLost();
    }

    public override void OnChildDown(GameObject child)
    {
        // A press on any child counts as a click on the whole refill point.
        OnInteraction();
    }

    void OnDestroy()
    {
        // Drops a pending StartEmittingParticle call.
        CancelInvoke();
        base.OnDestroy();
    }
}
