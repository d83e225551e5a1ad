/*
 * Loads particle prefabs by name from Resources/FX and instantiates them. Every Spawn result is
 * kept in a static list so ClearAll can destroy them together. SpawnUnderMouse places an effect at
 * the pointer instead and does not track it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HF_Particles 
{
	public static List<GameObject> Particles = new List<GameObject>();
	
	public static GameObject Spawn(string particleName, Transform parent = null, bool useTransformAsParent = true)
	{
		var particle = Resources.Load("FX/" + particleName, typeof(GameObject)) as GameObject;
		
		if (particle != null)
		{
			var go = (GameObject)Object.Instantiate(particle);
			
			if (Particles == null) 
				Particles = new List<GameObject>();
			
			Particles.Add(go);
			
			if (parent != null)
			{
				// With useTransformAsParent the effect is parented and placed at the parent's
				// origin. Otherwise it only copies the parent's world position and stays
				// unparented. Either way its local scale is reset to one.
				if (useTransformAsParent)
				{
					go.transform.parent = parent.transform;
					go.transform.localPosition = Vector3.zero;
				}
				else
				{
					go.transform.position = parent.transform.position;
				}
				
				go.transform.localScale = Vector3.one;
			}
			
			return go;
		}
		
		Debug.LogError("'Resources/FX/" + particleName + "' particle doesn't found.");
		return null;
	}
	
	public static void ClearAll()
	{
		if (Particles != null && Particles.Count > 0)
		{
			for (var i = 0; i < Particles.Count; i ++)
			{
				// Entries already destroyed elsewhere read as null and are skipped.
				if (Particles[i] != null)
				{
					var particle = Particles[i];
					
					var renderers = particle.GetComponentsInChildren<Renderer>(true);
					foreach (var ren in renderers)
					{
						ren.enabled = false;
					}
					
					Object.DestroyImmediate(particle);
				}
			}
			
			// The list is emptied after the loop, dropping destroyed and already-null entries
			// alike.
			Particles.Clear();
		}
	}
	
	public static void SpawnUnderMouse(string particleName)
	{
		var particle = Resources.Load("FX/" + particleName, typeof(GameObject)) as GameObject;
		SpawnUnderMouse(particle);
	}
	
	/// <summary>
	/// Spawns at the pointer's world position with z set to -5000, and only when FailUsingEffect is
	/// set. The instance is not added to Particles, so ClearAll does not remove it.
	/// </summary>
	public static void SpawnUnderMouse(GameObject particle)
	{
		var pos = AInput.WorldPos(null).WithNewZ(-5000);
		
		if (HF_GameController.Instance.FailUsingEffect != null)
		{
			Object.Instantiate(particle, pos, Quaternion.identity);
		}
	}
}
