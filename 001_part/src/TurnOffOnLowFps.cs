/*
 * Destroys this component when it is first enabled; the GameObject itself stays.
 */
using UnityEngine;

public class TurnOffOnLowFps : MonoBehaviour 
{
	void OnEnable()
	{
		Destroy(this);
	}
}
