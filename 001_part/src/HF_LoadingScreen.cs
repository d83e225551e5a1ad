/*
 * Controls a loading overlay whose first child is the visible part. Show activates that child and
 * its animation. While it is active, each render pass raises OnLoadingShowed, so subscribers learn
 * the overlay has actually been drawn. LoadingDone hides it and raises OnLoadingDone. Instance is
 * set in Awake and cleared on destroy.
 */
using System;
using MadLevelManager;
using UnityEngine;

public class HF_LoadingScreen : MonoBehaviour
{
	public static HF_LoadingScreen Instance { get; private set; }

	private void Awake()
	{
		HF_LoadingScreen.Instance = this;
	}

	private void OnDestroy()
	{
		HF_LoadingScreen.Instance = null;
	}

	private void Start()
	{
		// _visible is assigned only here, so Show, Active and LoadingDone depend on Start having
		// run.
		this._visible = base.transform.GetChild(0).gameObject;
		if (this.anim == null)
		{
			this.anim = base.GetComponentInChildren<HF_Animations>();
		}
		if (this.cloud == null)
		{
			this.cloud = base.GetComponentInChildren<HF_Cloud>();
		}
	}

	public void Show()
	{
		this._visible.SetActive(true);
		if (this.anim)
		{
			this.anim.enabled = true;
		}
	}

	public bool Active()
	{
		return this._visible.activeSelf;
	}

	public void Stop()
	{
		if (this.cloud)
		{
			this.cloud.Stop();
		}
		if (this.anim)
		{
			this.anim.enabled = false;
		}
	}

	public void LoadingDone()
	{
		this._visible.SetActive(false);
		if (this.OnLoadingDone != null)
		{
			this.OnLoadingDone();
		}
	}

	private void OnRenderObject()
	{
		if (!this._visible.activeSelf)
		{
			return;
		}
		if (this.OnLoadingShowed != null)
		{
			this.OnLoadingShowed();
		}
	}

	public Action OnLoadingShowed;

	public Action OnLoadingDone;

	public HF_Cloud cloud;

	public HF_Animations anim;

	private GameObject _visible;
}
