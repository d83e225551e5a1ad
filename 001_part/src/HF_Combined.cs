/*
 * Implements a dish made of component slots grouped into categories, which other interactables are
 * dropped onto. OnInteraction takes the id of a dropped item child or cooked HF_Cooking and passes
 * it to SetComponentByID. That method marks free matching slots in open categories as in use,
 * closes their category, plays feedback and destroys the dropped object. SetComponentsByID builds
 * a dish from an id list, and IdsMatches compares a dish with such a list. When the dish is
 * destroyed during play, OnDestroy frees its spawner or pot slot and can respawn it, unless
 * DestroyComponent, a level restart or quitting has set the flags that suppress this.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Happy Flight/Interactable/Combined")]
public class HF_Combined : HF_Interactable
{
	public enum ItemTypes
	{
		Other = 0,
		Drink = 1,
		Parfume = 2,
		Catalogue = 3,
		SleepMask = 4,
		Headphones = 5,
		Tablet = 6,
		Watch = 7,
		Toy = 8,
		Souvenir = 9
	}

	private const int DefaultCategoriesLength = 1;

	[HideInInspector]
	public HF_Spawner Spawner;

	[HideInInspector]
	public HF_Pot Pot;

	[HideInInspector]
	public int SpawnPointIndex;

	public string Id;

	public int Price;

	public ItemTypes ItemType;

	public HF_CombinedCategory[] Categories = new HF_CombinedCategory[DefaultCategoriesLength];

	public bool TakeOrder;

	public bool Autospawn;

	public GameObject particleOnSpawn;

	[SerializeField]
	private GameObject[] HideOnComponentAdd;

	private bool _isQuitting;

	private bool _inDestroy;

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

	protected void Start()
	{
		// Only autospawning dishes listen for restarts, so a restart can set _isQuitting before
		// teardown and block the respawn in OnDestroy.
		if (Autospawn && HF_GameController.Instance)
		{
			HF_GameController.Instance.OnLevelRestart += ItsRestart;
		}
		if (particleOnSpawn && HF_GameController.Instance && HF_GameController.Instance.State != GameState.Tutorial)
		{
			UnityEngine.Object.Instantiate(particleOnSpawn, base.transform.position - new Vector3(0f, 0f, 50f), Quaternion.identity);
		}
	}

	public override void FireParentOnDraggingSuccess()
	{
		FireOnDraggingSuccess();
		if (Spawner != null)
		{
			Spawner.FireOnDraggingSuccess();
		}
	}

	/// <summary>
	/// Returns false when nothing is dragged, and false when the dragged cooking or item child id
	/// matches any component of any category, whether in use or not. Returns true otherwise,
	/// including for dragged objects that are neither.
	/// </summary>
	public override bool DoNotScale()
	{
		string id = string.Empty;
		if (HF_InteractionController.Instance.Dragging != null)
		{
			HF_Cooking cooking = HF_InteractionController.Instance.Dragging.GetComponent<HF_Cooking>();
			HF_ItemChild itemChild = HF_InteractionController.Instance.Dragging.GetComponent<HF_ItemChild>();
			if (cooking != null)
			{
				id = cooking.Id;
			}
			else
			{
				if (itemChild == null)
				{
					return true;
				}
				id = itemChild.Id;
			}
			bool result = true;
			foreach (HF_CombinedCategory category in Categories)
			{
				foreach (HF_CombinedComponent component in category.Components)
				{
					if (component.ItemID == id)
					{
						result = false;
					}
				}
			}
			return result;
		}
		return false;
	}

	public override void OnDown()
	{
		FireOnClick();
		if (Spawner && Spawner.OnInteractionSound)
		{
			HF_AudioController.Play(Spawner.OnInteractionSound, false);
		}
		else if (Pot && Pot.OnInteractionSound)
		{
			HF_AudioController.Play(Pot.OnInteractionSound, false);
		}
		base.OnDown();
	}

	public override bool OnInteraction(HF_Interactable dropped)
	{
		string id = string.Empty;
		HF_ItemChild itemChild = dropped.gameObject.GetComponent<HF_ItemChild>();
		if (itemChild)
		{
			id = itemChild.Id;
			// An infinite item source is refreshed as soon as its id is taken, before placement is
			// tried.
			if (itemChild.Item.IsInfinite)
			{
				itemChild.Item.Refresh(false);
			}
		}
		else
		{
			HF_Cooking cooking = dropped.gameObject.GetComponent<HF_Cooking>();
			if (cooking)
			{
				id = cooking.Id;
				// Cooking items are accepted only when cooked; otherwise the drop fails without
				// searching the slots.
				if (cooking.State == HF_CookingState.Cooked && id == cooking.Id)
				{
					return SetComponentByID(id, dropped.gameObject);
				}
				return false;
			}
		}
		return SetComponentByID(id, dropped.gameObject);
	}

	public bool SetComponentsByID(string[] ids, int startIndex = 0, bool isInOrderCloud = false)
	{
		bool result = true;
		// The result is the AND of every placement, so one id with no free slot makes the call
		// return false while the other ids are still placed.
		for (int i = startIndex; i < ids.Length; i++)
		{
			result &= SetComponentByID(ids[i], null, isInOrderCloud);
		}
		// Afterwards each still unused slot loses its Child object, so the dish can only show the
		// listed parts from then on.
		foreach (HF_CombinedCategory category in Categories)
		{
			foreach (HF_CombinedComponent component in category.Components)
			{
				if (!component.InUse)
				{
					UnityEngine.Object.Destroy(component.Child.gameObject);
				}
			}
		}
		return result;
	}

	public virtual bool SetComponentByID(string id, GameObject droppedGO = null, bool isInOrderCloud = false)
	{
		bool result = false;
		foreach (HF_CombinedCategory category in Categories)
		{
			// A closed category takes nothing more: once a component is placed, its siblings are
			// skipped on later calls.
			if (!category.Available)
			{
				continue;
			}
			foreach (HF_CombinedComponent component in category.Components)
			{
				if (component.InUse)
				{
					continue;
				}
				if (component.ItemID == id)
				{
					category.Available = false;
					component.InUse = true;
					// Sound is skipped when the dish's grandparent carries HF_OrderCloudBase; this
					// line needs the dish to have a parent that itself has a parent.
					if (base.transform.parent.parent.GetComponent<HF_OrderCloudBase>() == null)
					{
						if (component.AdditionSound != null)
						{
							HF_AudioController.Play(component.AdditionSound, false);
						}
						else
						{
							HF_AudioController.Play("DefaultComponentSound", false);
						}
					}
					// Id-list builds with isInOrderCloud set raise no success events or effects.
					if (!isInOrderCloud)
					{
						FireOnDraggingSuccess();
						// A dish filled from an id list has no dropped object to tell.
						if (droppedGO)
						{
							droppedGO.GetComponent<HF_Interactable>().FireOnDraggingSuccess();
						}
						OnSuccess();
					}
					result = true;
				}
				else if (TakeOrder)
				{
					// With TakeOrder, only the first free component of a category is compared, and
					// a non-match there ends this category's search.
					break;
				}
			}
		}
		// The dropped object is consumed only on success: an item child through its own Destroy,
		// anything else removed outright.
		if (result && droppedGO)
		{
			HF_ItemChild itemChild = droppedGO.GetComponent<HF_ItemChild>();
			if (itemChild != null)
			{
				itemChild.Destroy();
			}
			else
			{
				UnityEngine.Object.Destroy(droppedGO);
			}
		}
		return result;
	}

	protected void OnSuccess()
	{
		// The effect is loaded from Resources on each success and placed 5 units toward negative z
		// from the dish.
		GameObject effect = Resources.Load("FX/CombinedDone", typeof(GameObject)) as GameObject;
		if (effect)
		{
			UnityEngine.Object.Instantiate(effect, base.transform.position - new Vector3(0f, 0f, 5f), Quaternion.identity);
		}
		if (HideOnComponentAdd != null)
		{
			for (int i = 0; i < HideOnComponentAdd.Length; i++)
			{
				HideOnComponentAdd[i].SetActive(false);
			}
			// The array is nulled after the first success, so the objects are hidden once and
			// later successes skip this.
			HideOnComponentAdd = null;
		}
	}

	private string[] GetThisIds()
	{
		List<string> ids = new List<string>();
		foreach (HF_CombinedCategory category in Categories)
		{
			foreach (HF_CombinedComponent component in category.Components)
			{
				if (component != null && component.InUse)
				{
					ids.Add(component.ItemID);
				}
			}
		}
		return ids.ToArray();
	}

	/// <summary>
	/// The first startIndex entries, two by default, are not compared. A match needs as many ids as
	/// in-use components, each found in use; for example, ids [x, y, a, b] against in-use a and b
	/// gives 2 == 2 with both found, so true.
	/// </summary>
	public bool IdsMatches(string[] ids, int startIndex = 2)
	{
		int idsCount = ids.Length - startIndex;
		if (idsCount != GetThisIds().Length)
		{
			return false;
		}
		int inUseCount = 0;
		for (int i = startIndex; i < ids.Length; i++)
		{
			if (GetComponentById(ids[i]))
			{
				inUseCount++;
			}
		}
		if (inUseCount == idsCount)
		{
			return true;
		}
		return false;
	}

	public bool IsEmpty()
	{
		// True only while every category is still open, meaning nothing has been placed; a dish
		// with no categories counts as empty.
		foreach (HF_CombinedCategory category in Categories)
		{
			if (!category.Available)
			{
				return false;
			}
		}
		return true;
	}

	public bool GetComponentById(string id)
	{
		foreach (HF_CombinedCategory category in Categories)
		{
			foreach (HF_CombinedComponent component in category.Components)
			{
				if (component.ItemID == id && component.InUse)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void MarkAllComponentsAsUnusedExcept(HF_CombinedComponent component)
	{
		foreach (HF_CombinedComponent other in Categories[0].Components)
		{
			if (other != component)
			{
				other.InUse = false;
			}
		}
	}

	public void DestroyComponent(bool destroyObject = false)
	{
		// Setting _inDestroy first makes OnDestroy skip the spawner and pot notifications on
		// either path.
		_inDestroy = true;
		if (destroyObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// With false, the GameObject stays visible and only the collider and this component go, as
		// the stack copies need.
		if (base.collider != null)
		{
			UnityEngine.Object.Destroy(base.collider);
		}
		UnityEngine.Object.Destroy(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (HF_GameController.Instance == null)
		{
			return;
		}
		HF_GameController.Instance.OnLevelRestart -= ItsRestart;
		GameState state = HF_GameController.Instance.State;
		// Outside the tutorial and game states, destruction notifies nothing.
		if (state == GameState.Tutorial || state == GameState.Game)
		{
			if (_inDestroy || _isQuitting || HF_GameController.Instance.isDestroyingLocation)
			{
				return;
			}
			if (Spawner)
			{
				// This event drives the stack animation of HF_AutospawnableCombined.
				Spawner.FireOnCombinedDestruction();
				Spawner.ClearSpawnPointFill(SpawnPointIndex);
				if (Autospawn && !_isQuitting)
				{
					if (Spawner.AutospawnableParent != null)
					{
						// With a stack parent, the respawn goes through TryToSpawn after the wait
						// time is set; otherwise the prefab is spawned again directly.
						Spawner.WaitTimer = Spawner.AutospawnableParent.GetSpawnerWaitTime();
						Spawner.TryToSpawn();
					}
					else
					{
						Spawner.Spawn(Spawner.PrefabToSpawn, -1, true, false);
					}
				}
			}
			else if (Pot)
			{
				Pot.ClearSpawnPointFill(SpawnPointIndex);
			}
		}
	}

	private void ItsRestart()
	{
		_isQuitting = true;
	}

	private void OnApplicationQuit()
	{
		_isQuitting = true;
	}
}
