/*
 * A singleton interactable whose visibility is switched by Show and Hide, which both raise the
 * click event. In play mode, Start hides it unless Show or Hide ran first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HF_Safe : HF_Interactable
{
	private bool _activated;
	
	public static HF_Safe Instance { get; private set; }
	
	protected override void Awake() 
	{
		base.Awake();
		Instance = this;
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
		
		Instance = null;
	}
	
	public bool IsActive() {
        return gameObject.activeSelf;
    }
	
	void Start()
	{
		// Both Show and Hide set _activated. Any earlier call therefore stops Start from hiding
		// the object again. Under ExecuteInEditMode, Start also runs in the editor, where nothing
		// is hidden.
		if (Application.isPlaying && !_activated)
			Hide();
	}
	
	public void Show() 
	{
		_activated = true;
		gameObject.SetActive(true);
		FireOnClick();
	}
	
	public void Hide() 
	{
		_activated = true;
		gameObject.SetActive(false);
		FireOnClick();
	}
	
	public void OnUnlock()
	{
	}
	
	public void OnLock()
	{
	}
}
