/*
 * At start, writes the current local year, after a leading space, into a text mesh.
 */
using System;
using UnityEngine;

public class CreditsCurrentYear : MonoBehaviour
{
	[SerializeField] private tk2dTextMesh CurrentYear;

	void Start ()
	{
		CurrentYear.text = " " + DateTime.Now.Year;
	}
}
