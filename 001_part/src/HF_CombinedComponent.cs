/*
 * Describes one slot of a dish; setting InUse also shows or hides that slot's Child object.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_CombinedComponent
{
	public string ItemID;

	public GameObject Child;

	public AudioClip AdditionSound;

	public int PriorityForSweden;

	private bool _inUse;

	public bool InUse
	{
		get
		{
			return _inUse;
		}
		set
		{
			_inUse = value;
			if (Child)
			{
				Child.SetActive(_inUse);
			}
		}
	}
}
