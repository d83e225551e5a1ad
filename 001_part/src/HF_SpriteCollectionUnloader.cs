/*
 * Frees the loaded data of the sprite collections set in the inspector. They fall into two groups,
 * depending on whether the collection name contains "UPGRADES" in any case. The static helpers
 * look up this component on a given GameObject and unload one group. Each unload rebuilds both
 * groups from the array first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HF_SpriteCollectionUnloader : MonoBehaviour
{
	[SerializeField]
	tk2dSpriteCollectionData[] collections;
	
	List<tk2dSpriteCollectionData> upgradeCollections;
	List<tk2dSpriteCollectionData> otherCollections;
	
	/// <summary>
	/// Null entries are skipped. The name check is made case-insensitive by upper-casing the name.
	/// </summary>
	void UpdateStart()
	{
		upgradeCollections = new List<tk2dSpriteCollectionData>();
		otherCollections = new List<tk2dSpriteCollectionData >();
		foreach(var collection in collections)
		{
			if (collection)
			{
				if (collection.name.ToUpper().Contains("UPGRADES"))
				{
					upgradeCollections.Add(collection);
				}
				else
				{
					otherCollections.Add(collection);
				}
			}
		}
	}
	
	void UnloadCollections()
	{
		UpdateStart();
		for (int i = 0; i < otherCollections.Count; ++i)
		{
			try{
				var isFinded = false;
				if (otherCollections[i])
				{
					// Only a collection whose inst exists is force-destroyed. A missing or null
					// entry logs an error tagged with this object's name. Exceptions are caught
					// per entry, so the loop goes on to the remaining collections.
					var data = otherCollections[i].inst;
					if (data)
					{
						data.ForceDestroy();
						isFinded = true;
					}
				}
				if (!isFinded)
					Debug.LogError(gameObject.name + " collection data missed.");
			}
			catch(Exception){}
		}
	}
	
	void UnloadUpgradeCollections()
	{
		UpdateStart();
		for (int i = 0; i < upgradeCollections.Count; ++i)
		{
			try{
				var isFinded = false;
				if (upgradeCollections[i])
				{
					var data = upgradeCollections[i].inst;
					if (data)
					{
						data.ForceDestroy();
						isFinded = true;
					}
				}
				if (!isFinded)
					Debug.LogError(gameObject.name + " collection data missed.");
			}
			catch(Exception){}
		}
	}
	
	/// <summary>
	/// Does nothing when the GameObject is null or has no unloader component.
	/// </summary>
	public static void UnloadCollections(GameObject go)
	{        
		if (!go) return;
		
		HF_SpriteCollectionUnloader unloader = go.GetComponent<HF_SpriteCollectionUnloader>();
		
		if (unloader)
		{
			unloader.UnloadCollections();
		}
	}
	
	public static void UnloadUpgradeCollections(GameObject go)
	{        
		if (!go) return;
		
		HF_SpriteCollectionUnloader unloader = go.GetComponent<HF_SpriteCollectionUnloader>();
		
		if (unloader)
		{
			unloader.UnloadUpgradeCollections();
		}
	}
}
