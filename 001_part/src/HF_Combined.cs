using System;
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
		if (Autospawn && HF_GameController.Instance)
		{
			HF_GameController.Instance.OnLevelRestart = (Action)Delegate.Combine(HF_GameController.Instance.OnLevelRestart, new Action(ItsRestart));
		}
		// The spawn effect is skipped during the tutorial.
		if ((bool)particleOnSpawn && (bool)HF_GameController.Instance && HF_GameController.Instance.State != GameState.Tutorial)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(particleOnSpawn, base.transform.position - new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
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
	/// Returns true, meaning no hover scaling, when the dragged item is not a listed ingredient;
	/// returns false when nothing is dragged.
	/// </summary>
	public override bool DoNotScale()
	{
		string text = string.Empty;
		if (HF_InteractionController.Instance.Dragging != null)
		{
			HF_Cooking component = HF_InteractionController.Instance.Dragging.GetComponent<HF_Cooking>();
			HF_ItemChild component2 = HF_InteractionController.Instance.Dragging.GetComponent<HF_ItemChild>();
			if (component != null)
			{
				text = component.Id;
			}
			else
			{
				if (!(component2 != null))
				{
					return true;
				}
				text = component2.Id;
			}
			bool result = true;
			HF_CombinedCategory[] categories = Categories;
			foreach (HF_CombinedCategory hF_CombinedCategory in categories)
			{
				foreach (HF_CombinedComponent component3 in hF_CombinedCategory.Components)
				{
					if (component3.ItemID == text)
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
		if ((bool)Spawner && (bool)Spawner.OnInteractionSound)
		{
			HF_AudioController.Play(Spawner.OnInteractionSound, false);
		}
		else if ((bool)Pot && (bool)Pot.OnInteractionSound)
		{
			HF_AudioController.Play(Pot.OnInteractionSound, false);
		}
		base.OnDown();
	}

	public override bool OnInteraction(HF_Interactable dropped)
	{
		string id = string.Empty;
		HF_ItemChild component = dropped.gameObject.GetComponent<HF_ItemChild>();
		if ((bool)component)
		{
			id = component.Id;
			if (component.Item.IsInfinite)
			{
				component.Item.Refresh(false);
			}
		}
		else
		{
			HF_Cooking component2 = dropped.gameObject.GetComponent<HF_Cooking>();
			if ((bool)component2)
			{
				id = component2.Id;
				// A cooking item is accepted only after it is cooked; raw or spoiled ones are
				// refused.
				if (component2.State == HF_CookingState.Cooked && id == component2.Id)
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
		for (int i = startIndex; i < ids.Length; i++)
		{
			result &= SetComponentByID(ids[i], null, isInOrderCloud);
		}
		HF_CombinedCategory[] categories = Categories;
		foreach (HF_CombinedCategory hF_CombinedCategory in categories)
		{
			foreach (HF_CombinedComponent component in hF_CombinedCategory.Components)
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
		HF_CombinedCategory[] categories = Categories;
		foreach (HF_CombinedCategory hF_CombinedCategory in categories)
		{
			// Each category takes one ingredient; once it is filled it is skipped.
			if (!hF_CombinedCategory.Available)
			{
				continue;
			}
			HF_CombinedComponent[] components = hF_CombinedCategory.Components;
			foreach (HF_CombinedComponent hF_CombinedComponent in components)
			{
				if (hF_CombinedComponent.InUse)
				{
					continue;
				}
				if (hF_CombinedComponent.ItemID == id)
				{
					hF_CombinedCategory.Available = false;
					hF_CombinedComponent.InUse = true;
					// Needs a grandparent transform; the sound plays only when this dish is not
					// shown inside an order cloud.
					if (base.transform.parent.parent.GetComponent<HF_OrderCloudBase>() == null)
					{
						if (hF_CombinedComponent.AdditionSound != null)
						{
							HF_AudioController.Play(hF_CombinedComponent.AdditionSound, false);
						}
						else
						{
							HF_AudioController.Play("DefaultComponentSound", false);
						}
					}
					if (!isInOrderCloud)
					{
						FireOnDraggingSuccess();
						// A dish filled from an id list has no dropped object to tell.
						if ((bool)droppedGO)
						{
							droppedGO.GetComponent<HF_Interactable>().FireOnDraggingSuccess();
						}
						OnSuccess();
					}
					result = true;
				}
				else if (TakeOrder)
				{
					break;
				}
			}
		}
		if (result && (bool)droppedGO)
		{
			HF_ItemChild component = droppedGO.GetComponent<HF_ItemChild>();
			if (component != null)
			{
				component.Destroy();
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
		GameObject gameObject = Resources.Load("FX/CombinedDone", typeof(GameObject)) as GameObject;
		if ((bool)gameObject)
		{
			gameObject = (GameObject)UnityEngine.Object.Instantiate(gameObject, base.transform.position - new Vector3(0f, 0f, 5f), Quaternion.identity);
			// The effect instance is not kept; its lifetime is its own.
			gameObject = null;
		}
		if (HideOnComponentAdd != null)
		{
			for (int i = 0; i < HideOnComponentAdd.Length; i++)
			{
				HideOnComponentAdd[i].SetActive(false);
			}
			// Hidden only once, on the first ingredient; later successes skip this.
			HideOnComponentAdd = null;
		}
	}

	private string[] GetThisIds()
	{
		List<string> list = new List<string>();
		HF_CombinedCategory[] categories = Categories;
		foreach (HF_CombinedCategory hF_CombinedCategory in categories)
		{
			foreach (HF_CombinedComponent component in hF_CombinedCategory.Components)
			{
				if (component != null && component.InUse)
				{
					list.Add(component.ItemID);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// The first startIndex entries of ids are not ingredient ids. Matches when the counts are
	/// equal and every remaining id is in use; duplicates in ids are counted each time.
	/// </summary>
	public bool IdsMatches(string[] ids, int startIndex = 2)
	{
		int num = ids.Length - startIndex;
		int num2 = GetThisIds().Length;
		if (num != num2)
		{
			return false;
		}
		int num3 = 0;
		for (int i = startIndex; i < ids.Length; i++)
		{
			if (GetComponentById(ids[i]))
			{
				num3++;
			}
		}
		if (num3 == num)
		{
			return true;
		}
		return false;
	}

	public bool IsEmpty()
	{
		HF_CombinedCategory[] categories = Categories;
		foreach (HF_CombinedCategory hF_CombinedCategory in categories)
		{
			if (!hF_CombinedCategory.Available)
			{
				return false;
			}
		}
		return true;
	}

	public bool GetComponentById(string id)
	{
		HF_CombinedCategory[] categories = Categories;
		foreach (HF_CombinedCategory hF_CombinedCategory in categories)
		{
			HF_CombinedComponent[] components = hF_CombinedCategory.Components;
			foreach (HF_CombinedComponent hF_CombinedComponent in components)
			{
				if (hF_CombinedComponent.ItemID == id && hF_CombinedComponent.InUse)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void MarkAllComponentsAsUnusedExcept(HF_CombinedComponent component)
	{
		// Only the first category is touched.
		HF_CombinedComponent[] components = Categories[0].Components;
		foreach (HF_CombinedComponent hF_CombinedComponent in components)
		{
			if (hF_CombinedComponent != component)
			{
				hF_CombinedComponent.InUse = false;
			}
		}
	}

	public void DestroyComponent(bool destroyObject = false)
	{
		// Set before destroying so OnDestroy will not respawn or clear the spawn slot.
		_inDestroy = true;
		if (destroyObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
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
		HF_GameController.Instance.OnLevelRestart = (Action)Delegate.Remove(HF_GameController.Instance.OnLevelRestart, new Action(ItsRestart));
		GameState state = HF_GameController.Instance.State;
		if (state == GameState.Tutorial || state == GameState.Game)
		{
			// Restarts, quitting and location teardown must not respawn dishes into a scene that
			// is going away.
			if (_inDestroy || _isQuitting || HF_GameController.Instance.isDestroyingLocation)
			{
				return;
			}
			if ((bool)Spawner)
			{
				Spawner.FireOnCombinedDestruction();
				Spawner.ClearSpawnPointFill(SpawnPointIndex);
				if (Autospawn && !_isQuitting)
				{
					if (Spawner.AutospawnableParent != null)
					{
						// With an autospawn stack, the spawn is delayed until the plate animation
						// finishes.
						Spawner.WaitTimer = Spawner.AutospawnableParent.GetSpawnerWaitTime();
						Spawner.TryToSpawn();
					}
					else
					{
						Spawner.Spawn(Spawner.PrefabToSpawn, -1, true, false);
					}
				}
			}
			else if ((bool)Pot)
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
