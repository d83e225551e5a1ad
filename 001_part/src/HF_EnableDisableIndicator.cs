/*
 * Logs to the Unity console, with the object's name, when its GameObject is enabled, disabled or
 * destroyed. It also records the starting positions and keeps lastPosition in step with the
 * transform each frame.
 */
using UnityEngine;

public class HF_EnableDisableIndicator : MonoBehaviour
{
	private Vector3 lastPosition;
	private Vector3 lastLocalPosition;
	
	public HF_EnableDisableIndicator()
	{
	}
	
	private void Start()
	{
		this.lastPosition = base.transform.position;
		this.lastLocalPosition = base.transform.localPosition;
	}
	
	private void OnEnable()
	{
		Debug.Log("+++++" + base.gameObject.name + " enabled");
	}
	
	private void OnDisable()
	{
		Debug.Log("=====" + base.gameObject.name + " disabled");
	}

	private void Update()
	{
		if (this.lastPosition != base.transform.position)
		{
			this.lastPosition = base.transform.position;
		}
	}
	
	private void OnDestroy()
	{
		Debug.Log("<color=red>---------" + base.gameObject.name + " disabled</color>");
	}
}
