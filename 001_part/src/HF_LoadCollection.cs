/*
 * On Awake, forces every listed tk2d sprite collection to initialise, except on low-memory
 * devices, where the component removes itself and leaves the collections alone.
 */
using System;
using MadLevelManager;
using UnityEngine;

public class HF_LoadCollection : MonoBehaviour
{
	private void Awake()
	{
		if (HF_QualityManager.isLowMemoryDevice)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		foreach (tk2dSpriteCollectionData tk2dSpriteCollectionData in this.Collections)
		{
			tk2dSpriteCollectionData.ForceInit();
		}
	}

	public tk2dSpriteCollectionData[] Collections;
}
