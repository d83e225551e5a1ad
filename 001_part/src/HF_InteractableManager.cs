using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registry of the cabin's interactables, gathered from the configured parent transforms and looked
/// up by type and id.
/// </summary>
public class HF_InteractableManager : HF_Manager
{
    public static HF_InteractableManager Instance { get; private set; }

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
            // Spawners inside the safe are added too, so orders can reference them.
            this.Spawners = this._spawners.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
            if (HF_Safe.Instance)
            {
                List<HF_Spawner> list = new List<HF_Spawner>();
                list = HF_Safe.Instance.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
                if (list.Count > 0)
                {
                    this.Spawners.AddRange(list);
                }
            }
        }
        if (this._refillers != null)
        {
            this.Refillers = this._refillers.GetComponentsInChildren<HF_Refill>().ToList<HF_Refill>();
        }
        // Spawners placed under the refillers are appended as well; this depends on Spawners
        // having been filled above, otherwise Spawners may be null.
        if (this._refillers != null)
        {
            List<HF_Spawner> list2 = this._refillers.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
            for (int i = 0; i < list2.Count; i++)
            {
                this.Spawners.Add(list2[i]);
            }
        }
    }

    public HF_Interactable GetById(HF_InteractableObjectType type, string id)
    {
        switch (type)
        {
            case HF_InteractableObjectType.HF_Spawner:
                // Lookups compare against IDIfEnabled, so disabled objects are not matched by id.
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
                // Scans the whole scene on each call; keep it out of per-frame code.
                return ((HF_Combined[])UnityEngine.Object.FindObjectsOfType(typeof(HF_Combined))).ToList<HF_Combined>().Find((HF_Combined c) => c.IDIfEnabled == id);
            case HF_InteractableObjectType.HF_Cooking:
                // Cooking is found through the active spawner whose spawn prefab carries that
                // cooking id, not through scene instances.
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
    /// Finds the enabled item or machine by id and hands the count to its ReduceTo; other types are
    /// ignored.
    /// </summary>
    public void Reduce(HF_InteractableObjectType objType, string id, int number)
    {
        if (objType == HF_InteractableObjectType.HF_Item)
        {
            HF_Item hf_Item = this.Items.Find((HF_Item c) => c.IDIfEnabled == id);
            if (hf_Item != null)
            {
                hf_Item.ReduceTo(number);
            }
        }
        else if (objType == HF_InteractableObjectType.HF_Machine)
        {
            HF_Machine hf_Machine = this.Machines.Find((HF_Machine c) => c.IDIfEnabled == id);
            if (hf_Machine != null)
            {
                hf_Machine.ReduceTo(number);
            }
        }
    }

    /// <summary>
    /// Collects data when the serialized lists are empty, then hides items; hiding needs the lists
    /// to be filled first.
    /// </summary>
    private void Start()
    {
        // Assumes Items and Spawners are not null, as serialized lists are.
        if (this.Items.Count <= 0 || this.Spawners.Count <= 0)
        {
            this.OnUpdateData();
        }
        this.HideSomeItems();
    }

    /// <summary>
    /// Checks membership against the spawners under Cart/Interactable/Spawners; throws if that path
    /// is absent.
    /// </summary>
    public bool IsInCart(HF_Spawner spawner)
    {
        bool result = false;
        List<HF_Spawner> list = new List<HF_Spawner>();
        list = base.transform.FindChild("Cart").FindChild("Interactable").FindChild("Spawners").gameObject.GetComponentsInChildren<HF_Spawner>().ToList<HF_Spawner>();
        foreach (HF_Spawner hf_Spawner in list)
        {
            if (spawner == hf_Spawner)
            {
                result = true;
                break;
            }
        }
        list.Clear();
        list = null;
        GC.Collect();
        return result;
    }

    /// <summary>
    /// For each id the level excludes, deactivates matching items, spawners and machines together
    /// with their linked DisableObjects, and lets refillers decide for themselves.
    /// </summary>
    private void HideSomeItems()
    {
        HF_Level level = HF_LevelController.Instance.Level;
        foreach (string text in level.ToHide)
        {
            foreach (HF_Item hf_Item in this.Items)
            {
                if (hf_Item)
                {
                    if (hf_Item.Id == text)
                    {
                        hf_Item.gameObject.SetActive(false);
                        for (int j = 0; j < hf_Item.DisableObjects.Count; j++)
                        {
                            hf_Item.DisableObjects[j].gameObject.SetActive(false);
                        }
                    }
                }
            }
            foreach (HF_Spawner hf_Spawner in this.Spawners)
            {
                if (hf_Spawner && hf_Spawner.Id == text)
                {
                    hf_Spawner.gameObject.SetActive(false);
                    for (int k = 0; k < hf_Spawner.DisableObjects.Count; k++)
                    {
                        hf_Spawner.DisableObjects[k].gameObject.SetActive(false);
                    }
                }
            }
            foreach (HF_Refill hf_Refill in this.Refillers)
            {
                hf_Refill.CheckForHiding(text);
            }
            foreach (HF_Machine hf_Machine in this.Machines)
            {
                if (hf_Machine)
                {
                    if (hf_Machine.Id == text)
                    {
                        hf_Machine.gameObject.SetActive(false);
                        for (int i = 0; i < hf_Machine.DisableObjects.Count; i++)
                        {
                            hf_Machine.DisableObjects[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            foreach (HF_SwedenDrinkRefill hf_SwedenDrinkRefill in this.SwedenDrinkRefillers)
            {
                hf_SwedenDrinkRefill.CheckForHiding(text);
            }
        }
    }

    /// <summary>
    /// Prices an order. With several ids, element 0 is priced from the first active spawner whose
    /// spawned object, first machine spawn or second machine spawn has that id. Then every id from
    /// startIndex on is summed across active items and cooking prefabs. With one id, only the
    /// active item with that id is priced. An empty array gives 0.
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
                    HF_Spawner hf_Spawner = HF_InteractableManager.Instance.Spawners[i];
                    HF_Interactable hf_Interactable = null;
                    if (hf_Spawner.PrefabToSpawn)
                    {
                        hf_Interactable = hf_Spawner.PrefabToSpawn.GetComponent<HF_Interactable>();
                        if (hf_Interactable != null && ordersIDs[0] == hf_Interactable.ID)
                        {
                            result += hf_Interactable.Prc;
                            break;
                        }
                    }
                    if (hf_Spawner.FirstMachineSpawn)
                    {
                        hf_Interactable = hf_Spawner.FirstMachineSpawn.GetComponent<HF_Interactable>();
                        if (hf_Interactable != null && ordersIDs[0] == hf_Interactable.ID)
                        {
                            result += hf_Interactable.Prc;
                            break;
                        }
                    }
                    if (hf_Spawner.SecondMachineSpawn)
                    {
                        hf_Interactable = hf_Spawner.SecondMachineSpawn.GetComponent<HF_Interactable>();
                        if (hf_Interactable != null && ordersIDs[0] == hf_Interactable.ID)
                        {
                            result += hf_Interactable.Prc;
                            break;
                        }
                    }
                }
            }
            // startIndex 0 prices element 0 again through items and cooking, so callers pass 1 to
            // avoid counting it twice.
            for (int j = startIndex; j < ordersIDs.Length; j++)
            {
                foreach (HF_Item hf_Item in HF_InteractableManager.Instance.Items)
                {
                    if (hf_Item.gameObject.activeSelf)
                    {
                        if (ordersIDs[j] == hf_Item.Id)
                        {
                            result += hf_Item.Price;
                        }
                    }
                }
                // Cooking prices are summed per spawner, so two spawners with the same cooking id
                // add its price twice.
                foreach (HF_Spawner hf_Spawner2 in HF_InteractableManager.Instance.Spawners)
                {
                    if (!(hf_Spawner2.PrefabToSpawn != null))
                        continue;

                    HF_Cooking hf_Cooking = hf_Spawner2.PrefabToSpawn.GetComponent<HF_Cooking>();
                    if (hf_Cooking != null && hf_Cooking.Id == ordersIDs[j])
                    {
                        result += hf_Cooking.Prc;
                    }
                }
            }
            return result;
        }
        if (ordersIDs.Length == 1)
        {
            foreach (HF_Item hf_Item2 in HF_InteractableManager.Instance.Items)
            {
                if (hf_Item2.gameObject.activeSelf)
                {
                    if (ordersIDs[0] == hf_Item2.Id)
                    {
                        return hf_Item2.Price;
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

    public HF_SwedenDrinkRefill[] SwedenDrinkRefillers;
}
