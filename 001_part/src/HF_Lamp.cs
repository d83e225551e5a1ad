/*
 * A seat's call lamp with its order flag; several seats may share one Lamp object.
 */
using UnityEngine;

public class HF_Lamp : MonoBehaviour
{
	public int Id = 0;
	[HideInInspector]
	public bool order = false;

	public GameObject Lamp;

	// Use this for initialization
	void Start ()
	{
		// Builds Id from the grandparent and parent names, the same scheme HF_HUDChair uses.
		int.TryParse(transform.parent.parent.name+transform.parent.name, out Id);
	}

	public void Order()
	{
		order = true;
		Lamp.SetActive(true);
	}

	public void NoOrder(bool turnOff)
	{
		order = false;
		if(turnOff)
			Lamp.SetActive(false);
	}
}
