/*
 * Destroys this component on its first Start; the GameObject itself stays.
 */
using UnityEngine;

public class TurnOnOnHighFillRate : MonoBehaviour 
{
	void Start () 
	{
		Destroy(this);
	}

}
