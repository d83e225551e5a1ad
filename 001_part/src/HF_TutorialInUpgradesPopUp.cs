/*
 * Runs a tutorial of a window followed by a hint inside the upgrades pop-up. Start shows the
 * window, turns off back keys and other key use on HF_UIController, and subscribes to the OK
 * button; pressing OK hides the window and animates the hint. OnDestroy turns both key flags back
 * on and unsubscribes, unless the app is quitting or the location is being destroyed.
 */
using UnityEngine;

public class HF_TutorialInUpgradesPopUp : HF_TutorialCloud
{
	public static HF_TutorialInUpgradesPopUp Instance;
	
	[SerializeField]
	private GameObject _window;
	[SerializeField]
	private GameObject _hint;
	[SerializeField]
	private tk2dButton _btnWindowOk;
	
	private bool _isQuitting;
	
	protected override void Awake()
	{
		Instance = this;
	}
	
	private void OnClick(tk2dButton source)
	{
		if (_window)
		{
			_window.SetActive(false);
		}
		if (_hint)
		{			
			_hint.GetComponent<HF_TutorialCloud>().StartWindowAnimation(_hint);
		}
	}

	void Start()
	{
		if (_hint != null) _hint.SetActive(false);
		if (_window)
		{
			_window.SetActive(true);
		}

		// HF_UIController.Instance must exist when Start runs, because it is used here without a
		// check.
		HF_UIController.Instance.AllowBackKeys = false;
		HF_UIController.Instance.AllowKeyUsing = false;

		// Subscribed once in Start rather than on every enable.
		_btnWindowOk.ButtonPressedEvent += OnClick;
		gameObject.SetActive(true);
		_window.GetComponent<HF_TutorialCloud>().StartWindowAnimation(_window);
	}

	void OnApplicationQuit()
	{
		_isQuitting = true;
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
	
		Instance = null;

		// HF_GameController.Instance is read here without a null check.
		if(_isQuitting || HF_GameController.Instance.isDestroyingLocation) return;

		if (HF_UIController.Instance)
		{
			HF_UIController.Instance.AllowBackKeys = true;
			HF_UIController.Instance.AllowKeyUsing = true;
		}
		
		if(_btnWindowOk)
		{
			_btnWindowOk.ButtonPressedEvent -= OnClick;
		}
	}
}
