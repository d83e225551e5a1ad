/*
 * On Awake, tells the loading screen that loading is done and then removes itself.
 */
using System;
using MadLevelManager;
using UnityEngine;

public class HF_Loadable : MonoBehaviour
{
	private void Awake()
	{
		this.Done();
	}

	private void Done()
	{
		HF_LoadingScreen.Instance.LoadingDone();
		UnityEngine.Object.Destroy(this);
	}
}
