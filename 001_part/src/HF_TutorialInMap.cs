/*
 * A two-step tutorial on the map screen. It first shows hint1; pressing the first pack's button
 * hides hint1 and animates hint2, and pressing the back-to-map button shows hint1 again. Awake
 * finds the pack button through HF_UIMapController, OnEnable resets the hints and subscribes, and
 * OnDestroy unsubscribes. Unless the app is quitting or the location is being destroyed, OnDestroy
 * also turns back keys on again.
 */
using UnityEngine;

public class HF_TutorialInMap : HF_TutorialCloud
{
	public static HF_TutorialInMap Instance;
	
	[SerializeField]
	private GameObject _hint1;	
	private tk2dButton _btnPack;
	[SerializeField]
	private GameObject _hint2;
	private tk2dButton _btnLvl;
	public tk2dButton _btnBackToMap;
	
	private bool _isQuitting;
	
	void Awake()
	{
		Instance = this;
		// HF_UIMapController.Instance must exist, with at least one pack, when this Awake runs.
		_btnPack = HF_UIMapController.Instance.packs[0].transform.GetComponent<tk2dButton>();
		var a = HF_UIMapController.Instance.gameObject.transform.FindChild("btn_back");
	}
	
	void NextStep(tk2dButton source)
	{		
		// Presses that arrive while the tutorial object is inactive are ignored.
		if (!gameObject.activeSelf) return;
		_hint1.SetActive(false);
		if (gameObject.activeSelf)
		{
			_hint2.GetComponent<HF_TutorialCloud>().StartWindowAnimation(_hint2);
		}
	}

	void BackStep(tk2dButton source)
	{		
		if (_hint2 != null)
		{
			_hint2.SetActive(false);
		}
		if (_hint1)
		{			
			_hint1.SetActive(true);
			if (gameObject.activeSelf)
			{
				// The window animation only starts if hint1 is actually active in the hierarchy
				// after being switched on.
				if (!_hint1.activeInHierarchy)
					return;
				
				var a = _hint1.GetComponent<HF_TutorialCloud>();
				a.StartWindowAnimation(_hint1);
			}
		}
	}
	
	void OnEnable()
	{
		if (_hint2 != null)
		{
			_hint2.SetActive(false);
		}
		if (_hint1)
		{
			_hint1.SetActive(true);			
		}
		// Subscribes on every enable, removing the earlier subscription first, and unsubscribes
		// in OnDestroy.
		_btnPack.ButtonPressedEvent -= NextStep;
		_btnBackToMap.ButtonPressedEvent -= BackStep;
		_btnPack.ButtonPressedEvent += NextStep;
		_btnBackToMap.ButtonPressedEvent += BackStep;
		if (_hint1)
		{			
			_hint1.GetComponent<HF_TutorialCloud>().StartWindowAnimation(_hint1);
		}
	}
	
	void OnApplicationQuit()
	{
		_isQuitting = true;
	}
		
	protected void OnDestroy()
	{
		base.OnDestroy();
		
		Instance = null;
		if (_btnPack)
		{
			_btnPack.ButtonPressedEvent -= NextStep;			
		}
		if (_btnBackToMap)
		{
			_btnBackToMap.ButtonPressedEvent -= BackStep;
		}
		
		// While quitting, or while the location is being destroyed, the UI controller's back keys
		// are not touched.
		if(_isQuitting || (HF_GameController.Instance && HF_GameController.Instance.isDestroyingLocation)) return;

		if (HF_UIController.Instance)
		{
			HF_UIController.Instance.AllowBackKeys = true;				
		}
	}
}
