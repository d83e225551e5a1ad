/*
 * Logs this object's name whenever it is enabled or disabled, if HF_Debug allows logging.
 */
using UnityEngine;

public class HF_OnOffIndicator : MonoBehaviour 
{
	void OnEnable () 
	{
		if (HF_Debug.IsAllowed)
			Debug.Log(gameObject.name + " is Enabled");
	}
	
	void OnDisable ()
	{
		if (HF_Debug.IsAllowed)
			Debug.Log(gameObject.name + " is Disabled");
	}
}
