/*
 * Groups components of a dish; HF_Combined clears Available once any of them is placed, closing
 * the group.
 */
using System;
using UnityEngine;

[Serializable]
public class HF_CombinedCategory
{
	private const int DefaultComponentsLength = 1;

	[HideInInspector]
	public bool Available = true;

	public HF_CombinedComponent[] Components = new HF_CombinedComponent[DefaultComponentsLength];
}
