/*
 * Keeps its GameObject alive across scene loads by calling DontDestroyOnLoad from Awake.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
	
	public DontDestroy()
	{
	}
	
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
}
