/*
 * Singleton that moves one selection marker under a chosen transform and shows only the location
 * label whose GameObject name matches the given location name.
 */
using System.Collections.Generic;
using UnityEngine;

public class HF_UILocationMarksController : MonoBehaviour
{
	public static HF_UILocationMarksController Instance;

	[SerializeField]
	private Transform MarkSelection;
	[SerializeField]
	private GameObject locationLabelParent;

	private List<GameObject> labelList = new List<GameObject>();

	private void OnDestroy()
	{
	    Instance = null;
	}

	private void Awake()
	{
		Instance = this;

		// Labels are cached once from the label parent's children, so labels added later are not
		// switched by SetMark.
		for (int i = 0; i < locationLabelParent.transform.childCount; i++)
		{
			labelList.Add(locationLabelParent.transform.GetChild(i).gameObject);
		}
	}

	public void SetMark(Transform transform, string locationName)
	{
		MarkSelection.gameObject.SetActive(true);

		// After reparenting, zeroing the local position and resetting the scale snaps the marker
		// onto the target.
		MarkSelection.parent = transform;
		MarkSelection.localPosition = Vector3.zero;
		MarkSelection.localScale = Vector3.one;

		foreach (GameObject _go in labelList)
		{
			_go.SetActive(_go.name == locationName);
		}
	}

	public void Deactivate()
	{
		MarkSelection.gameObject.SetActive(false);
	}
}
