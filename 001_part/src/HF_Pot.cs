/*
 * Acts as a stock pot that spawns PrefabToSpawn at the lowest free spawn point when an item whose
 * Id equals ItemId is dropped on it, with the Sprites list showing how much stock is left.
 * SuccessApply shows the ChildToShow object and schedules OnSpawn after a delay derived from
 * WaitTimer. OnSpawn then claims a spawn point, gives the pot and the point index to the spawned
 * HF_Combined or HF_Cooking, and hides the top sprite unless IsInfinite. Only ClearSpawnPointFill
 * marks a point as free again, and Refresh restores the stock.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/Pot")]
public class HF_Pot : HF_Interactable
{
    /// <summary>
    /// SpawnPointsFilled is indexed with SpawnPoints indices, so both arrays must keep the same
    /// length.
    /// </summary>
    private const int DefaultSpawnPointsLength = 3;

	public string Id;

	public int Price = 0;

	public bool IsInfinite;

	public List<GameObject> Sprites;

	public string ItemId;

	public GameObject PrefabToSpawn;

	public HF_3dPoint[] SpawnPoints = new HF_3dPoint[DefaultSpawnPointsLength];
	[HideInInspector]
	public bool[] SpawnPointsFilled = new bool[DefaultSpawnPointsLength];

	public bool ScaleAllChilds = true;

	public int WaitTimer = 0; //means not waiting

	public string ChildToShow = "WaitAnimation";

	public AudioClip OnInteractionSound;

	/// <summary>
	/// Count of stock sprites from index 0 upward; the top unit is Sprites[_lastChild - 1], and the
	/// value stays within 0 to Sprites.Count.
	/// </summary>
	private int _lastChild;

    #region HF_INTERACTABLE
    public override string ID
    {
        get { return Id; }
    }

    public override int Prc
    {
        get { return Price; }
    }
    #endregion

	// Use this for initialization
	void Start()
	{
		// Stock always starts full, whatever sprites are active in the scene.
		_lastChild = Sprites.Count;

		if (!PrefabToSpawn && HF_Debug.IsAllowed)
		{
			Debug.LogError(gameObject.name + ": not setted PrefabToSpawn");
		}
	}

    void OnDestroy()
    {
        // Drops a pending OnSpawn so it cannot run on a destroyed pot.
        CancelInvoke();
        base.OnDestroy();
    }

	public void Refresh(bool onlyOneElement = false)
	{
		if (IsInfinite)
            return;
        
		if (onlyOneElement)
		{
            // Adds back one unit, capped at full: with 3 sprites and _lastChild at 3, it stays 3.
            _lastChild++;

			if (_lastChild > Sprites.Count)
                _lastChild = Sprites.Count;
		}
		else
		{
		    _lastChild = Sprites.Count;
		}

		// Only sprites below _lastChild are switched on; sprites above are left as they are.
		for (int i = 0; i < _lastChild; i++)
		    Sprites[i].SetActive(true);
	}

	public override bool OnInteraction(HF_Interactable dropped)
	{
		HF_ItemChild isDropped = dropped as HF_ItemChild;
		if (isDropped && isDropped.Id == ItemId)
            SuccessApply();
        
		// Returns false whether or not the drop matched.
		return false;
	}

	public void SuccessApply()
	{
	    // Needs stock left and a free spot now, yet both are checked again in OnSpawn, since an
	    // earlier drop may take them during the wait.
	    if (_lastChild > 0 && GetMinFreeSpawnPoint() > -1)
        {
            // A child named ChildToShow must exist, or FindChild yields null and the access
            // throws.
            transform.FindChild(ChildToShow).gameObject.SetActive(true);
            // Invoke finds OnSpawn by its name, so renaming that method silently stops spawning.
            Invoke("OnSpawn", HF_Utils.dcsec(WaitTimer));
        }
	}

	private void OnSpawn()
	{
        // The wait child is hidden before the checks, so it also hides when no spawn happens.
        transform.FindChild(ChildToShow).gameObject.SetActive(false);
		int freeSpawnPointIndex = GetMinFreeSpawnPoint();
		if(freeSpawnPointIndex < 0 || _lastChild <= 0)
			return;
		    
		// Spawns at the point's x and y but at the pot's own z.
		GameObject spawned = Instantiate(PrefabToSpawn,
                                       HF_Utils.WithNewZ(SpawnPoints[freeSpawnPointIndex].Position, transform.position.z), 
                                       Quaternion.identity) as GameObject;

		if (spawned)
		{
            // HF_Combined wins over HF_Cooking, and only a cooking object is parented to the pot.
            HF_Combined combined = spawned.GetComponent<HF_Combined>();
            if (combined)
            {
                combined.Pot = this;
                combined.SpawnPointIndex = freeSpawnPointIndex;
            }
            else
            {
                HF_Cooking cooking = spawned.GetComponent<HF_Cooking>();
                if (cooking)
                {
                    cooking.Pot = this;
                    cooking.SpawnPointIndex = freeSpawnPointIndex;
                    cooking.transform.parent = transform;
                }
            }
			
            if (!IsInfinite)
            {
                // Hides the top unit; with _lastChild at 2, Sprites[1] goes off and one unit
                // remains.
                Sprites[_lastChild - 1].SetActive(false);
                _lastChild--;

                if (_lastChild < 0)
                    _lastChild = 0;
            }

			// The point is marked taken even for an infinite pot and even when neither component
			// was found.
			SpawnPointsFilled[freeSpawnPointIndex] = true;
		}
	}

    public void ClearSpawnPointFill(int i)
    {
        SpawnPointsFilled[i] = false;
    }

	private int GetMinFreeSpawnPoint()
	{
		for (int i = 0; i < SpawnPoints.Length; i++)
		{
			if (!SpawnPointsFilled[i])
				return i;
		}
		// Every point is taken.
		return -1;
	}

    public override void OnSelectionActive()
    {
        if (ScaleAllChilds || IsInfinite)
            Scale.Set(Vector2.one * HF_Constants.ScaleMultiplierOnSelection);
        else
        {
            // With no stock left the index is clamped to 0, so Sprites must not be empty.
            int index = _lastChild - 1 < 0 ? 0 : _lastChild - 1;
            Sprites[index].transform.localScale = Vector2.one * HF_Constants.ScaleMultiplierOnSelection;
        }
    }

    public override void OnSelectionLost()
    {
        if (ScaleAllChilds || IsInfinite)
            Scale.Set(Vector2.one);
        else
        {
            int index = _lastChild - 1 < 0 ? 0 : _lastChild - 1;
            Sprites[index].transform.localScale = Vector2.one;
        }
    }
}
