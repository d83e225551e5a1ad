using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one cooked load for its machines; IsFree is false from TryToSpawn until a machine spawns
/// the result.
/// </summary>
public class HF_MachineCup : HF_Interactable
{
    public bool Autospawn;//auto spawning cookie when cup is free
    public List<HF_Machine> Machines;
    public GameObject CupTexture;
    [SerializeField]
    private GameObject[] textures;
    public HF_Animations DoneAnimation;
    public HF_Animations SecondDoneAnimation;
    public HF_MachineCup OtherCup;
    internal bool IsFree = true;

    private HF_Spawner spawner;

    public bool DontWorkWithFullMachines;

    [SerializeField]
    private AudioClip onSetSound;
    [SerializeField]
    private bool playPoof;

    void Start()
    {
        UpdateVisual(false);

        if (textures.Length > 0)
        {


            // The last texture whose parent is active wins.
            foreach (GameObject g in textures)//textures need to know where cupTexture is
            {
                if (g.transform.parent.gameObject.activeSelf)
                {
                    CupTexture = g;
                }
            }
        }
	}

	void ShowCupTexture()//called when machine produce smth and cup activated
	{
		if (CupTexture)
		{
		    if (!CupTexture.gameObject.activeSelf)
		    {
                if(playPoof)
                {
                    HF_Particles.Spawn("CombinedDone", transform);
                }
                if (onSetSound != null && gameObject.activeInHierarchy)
                {
                    HF_AudioController.Play(onSetSound);
                }
		    }
		    CupTexture.gameObject.SetActive(true);
		}
	}

	//this cup will spawn cookie, change visual, will reduce spawner data charges left
    public void TryToSpawn(HF_Spawner spawnerToReduceCharges = null, float delay = -1)
    {
        // Blocked while this cup or the linked cup is loaded, or while the given spawner has no
        // sprites; every active machine then shows the failure.
        if (!IsFree
		    ||
		    (OtherCup
		     && !OtherCup.IsFree)
		    ||
		    (spawnerToReduceCharges
		     && spawnerToReduceCharges.Sprites.Count == 0))
        {
            for (int i = 0; i < Machines.Count; i++)
            {
                if (Machines[i].gameObject.activeSelf)
                {
                    Machines[i].CheckForFailParticle(true);
                }
            }
            return;
        }

        if (this.DontWorkWithFullMachines)
        {
            //if there are free machines and spawners, then we can work with that cup
            for (int i = 0; i < Machines.Count; i++)
            {
                if (Machines[i].gameObject.activeSelf)
                {
                    for (int j = 0; j < Machines[i].SpawnerList.Count; j++)
                    {
                        // Any active spawner with no free slot stops the cup silently, so nothing
                        // is loaded.
                        if (Machines[i].SpawnerList[j].gameObject.activeSelf && Machines[i].SpawnerList[j].GetMinFreeSpawnPoint() == -1)
                            return;
                    }
                }
            }
        }

		
        if (delay > 0)
        {
            Invoke("ShowCupTexture", delay);
        }
        else
        {
            ShowCupTexture();
        }

        // Set after the visual is scheduled but before the auto interaction, since Spawn returns
        // early when the cup is free.
        IsFree = false;

        UpdateVisual(true);

        if (spawnerToReduceCharges)
        {
            spawnerToReduceCharges.ReduceCharge();
        }

        if (!Autospawn)
        {
            return;//we don't need auto spawning, so user will take cookie and return it to cup, and then dnishe
        }
        else
        {
            // Only the first active machine is started.
            for (int i = 0; i < Machines.Count; i++)//take child from dnishe and run dnishe again
            {
                if (Machines[i] != null && Machines[i].gameObject.activeSelf)
                {
                    Machines[i].OnAutoInteraction();
                    break;
                }
            }
        }
    }
    public void UpdateVisual(bool flag)
    {
    }


}
