/*
 * Indexes the level's interactive objects. OnUpdateData gathers items, machines, pots, spawners
 * and refillers from serialized parent transforms, and also adds spawners found under the safe and
 * under the refillers. GetById and Reduce find objects by type and id. Start fills the lists when
 * needed and then hides the ids the level lists in ToHide. GetSumOfAllItemsById prices an order
 * from the same lists. Instance is set in Awake and cleared in OnDestroy, and the lists must be
 * filled before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HF_InteractableManager : HF_Manager
{
    public static HF_InteractableManager Instance { get; private set; }

    /// <summary>
    /// GetComponentsInChildren without an argument skips inactive objects. A rebuild after objects
    /// have been hidden or disabled therefore leaves them out.
    /// </summary>
    public override void OnUpdateData()
    {
        if (this._items != null)
        {
            this.Items = this._items.GetComponentsInChildren<HF_Item>().ToList<HF_Item>();
        }
        if (this._machines != null)
        {
            this.Machines = this._machines.GetComponentsInChildren<HF_Machine>().ToList<HF_Machine>();
        }
        if (this._pots != null)
        {
            this.Pots = this._pots.GetComponentsInChildren<HF_Pot>().ToList<HF_Pot>();
        }
        if (this._spawners != null)
        {
            // Spawners under the safe are appended to the ones found under _spawners, so the
            // Spawners list covers both.
            this.Spawners = this._spawners.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
            if (HF_Safe.Instance)
            {
                List<HF_Spawner> safeSpawners = HF_Safe.Instance.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
                if (safeSpawners.Count > 0)
                {
                    this.Spawners.AddRange(safeSpawners);
                }
            }
        }
        if (this._refillers != null)
        {
            this.Refillers = this._refillers.GetComponentsInChildren<HF_Refill>().ToList<HF_Refill>();
        }
        if (this._refillers != null)
        {
            // Spawners under the refillers are appended too, so a cooking or price lookup over
            // Spawners also sees them.
            List<HF_Spawner> refillerSpawners = this._refillers.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
            for (int i = 0; i < refillerSpawners.Count; i++)
            {
                this.Spawners.Add(refillerSpawners[i]);
            }
        }
    }

    /// <summary>
    /// Each list is searched by the IDIfEnabled of the object's HF_Interactable, and the first
    /// match is returned, or null. Item and ItemChild share the Items list. Combined and CookingOld
    /// scan the whole scene on each call. Trash, Safe and OrderCloudAlarm return single instances
    /// whatever the id is. Any other type returns null.
    /// </summary>
    public HF_Interactable GetById(HF_InteractableObjectType type, string id)
    {
        switch (type)
        {
            case HF_InteractableObjectType.HF_Spawner:
                return this.Spawners.Find((HF_Spawner s) => s.GetComponent<HF_Interactable>().IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Refill:
                return this.Refillers.Find((HF_Refill s) => s.GetComponent<HF_Interactable>().IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Item:
            case HF_InteractableObjectType.HF_ItemChild:
                return this.Items.Find((HF_Item s) => s.GetComponent<HF_Interactable>().IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Machine:
                return this.Machines.Find((HF_Machine s) => s.GetComponent<HF_Interactable>().IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Pot:
                return this.Pots.Find((HF_Pot s) => s.GetComponent<HF_Interactable>().IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Combined:
                return ((HF_Combined[])UnityEngine.Object.FindObjectsOfType(typeof(HF_Combined))).ToList<HF_Combined>().Find((HF_Combined c) => c.IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Cooking:
                // Matches an active spawner whose spawned prefab carries an HF_Cooking with this
                // ID, and returns the spawner itself, not the prefab.
                return this.Spawners.Find((HF_Spawner s) => s.gameObject.activeSelf && s.GetComponent<HF_Spawner>().PrefabToSpawn != null && s.GetComponent<HF_Spawner>().PrefabToSpawn.GetComponent<HF_Cooking>() != null && s.GetComponent<HF_Spawner>().PrefabToSpawn.GetComponent<HF_Cooking>().ID == id);
            case HF_InteractableObjectType.HF_Trash:
                return HF_Trash.Instance;
            case HF_InteractableObjectType.HF_Safe:
                return HF_OpenSafe.Instance;
            case HF_InteractableObjectType.HF_OrderCloudAlarm:
                return HF_Tutorial.Instance.CurrentOrder;
            case HF_InteractableObjectType.HF_CookingOld:
                return ((HF_Cooking[])UnityEngine.Object.FindObjectsOfType(typeof(HF_Cooking))).ToList<HF_Cooking>().Find((HF_Cooking c) => c.IDIfEnabled == id);
        }
        return null;
    }

    private void Awake()
    {
        HF_InteractableManager.Instance = this;
    }

    private void OnDestroy()
    {
        HF_InteractableManager.Instance = null;
    }

    /// <summary>
    /// Only items and machines can be reduced. The first object whose IDIfEnabled matches gets
    /// ReduceTo(number); other types and unknown ids are ignored.
    /// </summary>
    public void Reduce(HF_InteractableObjectType objType, string id, int number)
    {
        if (objType == HF_InteractableObjectType.HF_Item)
        {
            HF_Item item = this.Items.Find((HF_Item c) => c.IDIfEnabled == id);
            if (item != null)
            {
                item.ReduceTo(number);
            }
        }
        else if (objType == HF_InteractableObjectType.HF_Machine)
        {
            HF_Machine machine = this.Machines.Find((HF_Machine c) => c.IDIfEnabled == id);
            if (machine != null)
            {
                machine.ReduceTo(number);
            }
        }
    }

    private void Start()
    {
        // Rebuilds when either Items or Spawners is empty. Hiding runs afterwards, so it works on
        // the filled lists.
        if (this.Items.Count <= 0 || this.Spawners.Count <= 0)
        {
            this.OnUpdateData();
        }
        this.HideSomeItems();
    }

    /// <summary>
    /// Gathers the spawners under "Cart/Interactable/Spawners" on every call and reports whether
    /// the given spawner is the same object as one of them.
    /// </summary>
    public bool IsInCart(HF_Spawner spawner)
    {
        bool result = false;
        List<HF_Spawner> cartSpawners = base.transform.FindChild("Cart").FindChild("Interactable").FindChild("Spawners").gameObject.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
        foreach (HF_Spawner cartSpawner in cartSpawners)
        {
            if (spawner == cartSpawner)
            {
                result = true;
                break;
            }
        }
        cartSpawners.Clear();
        cartSpawners = null;
        GC.Collect();
        return result;
    }

    /// <summary>
    /// For each id in the level's ToHide, deactivates every item, spawner and machine with that Id,
    /// together with each object in its DisableObjects. Refillers and Sweden drink refillers decide
    /// for themselves through CheckForHiding. One id can hide several objects of each kind.
    /// </summary>
    private void HideSomeItems()
    {
        HF_Level level = HF_LevelController.Instance.Level;
        foreach (string id in level.ToHide)
        {
            foreach (HF_Item item in this.Items)
            {
                if (item)
                {
                    if (item.Id == id)
                    {
                        item.gameObject.SetActive(false);
                        for (int j = 0; j < item.DisableObjects.Count; j++)
                        {
                            item.DisableObjects[j].gameObject.SetActive(false);
                        }
                    }
                }
            }
            foreach (HF_Spawner spawner in this.Spawners)
            {
                if (spawner && spawner.Id == id)
                {
                    spawner.gameObject.SetActive(false);
                    for (int k = 0; k < spawner.DisableObjects.Count; k++)
                    {
                        spawner.DisableObjects[k].gameObject.SetActive(false);
                    }
                }
            }
            foreach (HF_Refill refill in this.Refillers)
            {
                refill.CheckForHiding(id);
            }
            foreach (HF_Machine machine in this.Machines)
            {
                if (machine)
                {
                    if (machine.Id == id)
                    {
                        machine.gameObject.SetActive(false);
                        for (int i = 0; i < machine.DisableObjects.Count; i++)
                        {
                            machine.DisableObjects[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            foreach (HF_SwedenDrinkRefill refill in this.SwedenDrinkRefillers)
            {
                refill.CheckForHiding(id);
            }
        }
    }

    /// <summary>
    /// With two or more ids, ordersIDs[0] is priced first from the spawners. The later loop then
    /// adds prices for ids from startIndex on, so with the default of 0 the first id is also
    /// checked against items and cooking. Example: ["A","B"] with startIndex 1, an active spawner
    /// whose prefab has ID "A" and Prc 5, and an active item "B" with Price 2, gives 7. An empty
    /// array gives 0.
    /// </summary>
    public int GetSumOfAllItemsById(string[] ordersIDs, int startIndex=0)
    {
        int result = 0;
        if (ordersIDs.Length > 1)
        {
            for (int i = 0; i < HF_InteractableManager.Instance.Spawners.Count; i++)
            {
                if (HF_InteractableManager.Instance.Spawners[i].gameObject.activeSelf)
                {
                    HF_Spawner spawner = HF_InteractableManager.Instance.Spawners[i];
                    HF_Interactable interactable = null;
                    if (spawner.PrefabToSpawn)
                    {
                        interactable = spawner.PrefabToSpawn.GetComponent<HF_Interactable>();
                        // Each active spawner is checked in this order: prefab, first machine
                        // spawn, second machine spawn. The first hit adds its Prc, and break ends
                        // the scan over all spawners.
                        if (interactable != null && ordersIDs[0] == interactable.ID)
                        {
                            result += interactable.Prc;
                            break;
                        }
                    }
                    if (spawner.FirstMachineSpawn)
                    {
                        interactable = spawner.FirstMachineSpawn.GetComponent<HF_Interactable>();
                        if (interactable != null && ordersIDs[0] == interactable.ID)
                        {
                            result += interactable.Prc;
                            break;
                        }
                    }
                    if (spawner.SecondMachineSpawn)
                    {
                        interactable = spawner.SecondMachineSpawn.GetComponent<HF_Interactable>();
                        if (interactable != null && ordersIDs[0] == interactable.ID)
                        {
                            result += interactable.Prc;
                            break;
                        }
                    }
                }
            }
            // Each id is matched against every active item and every spawner's cooking prefab, and
            // each match adds its price. An id that appears twice is counted twice.
            for (int j = startIndex; j < ordersIDs.Length; j++)
            {
                foreach (HF_Item item in HF_InteractableManager.Instance.Items)
                {
                    if (item.gameObject.activeSelf)
                    {
                        if (ordersIDs[j] == item.Id)
                        {
                            result += item.Price;
                        }
                    }
                }
                foreach (HF_Spawner spawner in HF_InteractableManager.Instance.Spawners)
                {
                    // Cooking prices come from the prefab of every spawner in the list, whether or
                    // not the spawner is active. Spawners with no prefab are skipped.
                    if (spawner.PrefabToSpawn == null)
                        continue;

                    HF_Cooking cooking = spawner.PrefabToSpawn.GetComponent<HF_Cooking>();
                    if (cooking != null && cooking.Id == ordersIDs[j])
                    {
                        result += cooking.Prc;
                    }
                }
            }
            return result;
        }
        // With one id, returns the Price of the first active item with that Id, or 0 if none
        // matches.
        if (ordersIDs.Length == 1)
        {
            foreach (HF_Item item in HF_InteractableManager.Instance.Items)
            {
                if (item.gameObject.activeSelf)
                {
                    if (ordersIDs[0] == item.Id)
                    {
                        return item.Price;
                    }
                }
            }
            return result;
        }
        return result;
    }

    [SerializeField]
    public Transform _items;

    [SerializeField]
    public Transform _spawners;

    [SerializeField]
    public Transform _refillers;

    [SerializeField]
    public Transform _machines;

    [SerializeField]
    public Transform _pots;

    public Transform Premiums;

    public List<HF_Item> Items;

    public List<HF_Spawner> Spawners;

    public List<HF_Refill> Refillers;

    public List<HF_Machine> Machines;

    public List<HF_Pot> Pots;

    /// <summary>
    /// Filled in the inspector; OnUpdateData does not gather these, but HideSomeItems goes through
    /// them.
    /// </summary>
    public HF_SwedenDrinkRefill[] SwedenDrinkRefillers;
}
