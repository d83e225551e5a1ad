using UnityEngine;

/// <summary>
/// Survives scene loads, so one instance keeps reporting focus for the whole session; a copy from a
/// reloaded scene removes itself.
/// </summary>
public class HF_AppFocus : MonoBehaviour {
	
	public delegate void FocusDelegate(bool f);
	
	static public FocusDelegate OnChange = null;
	private bool _lastState = true;
	static public bool isFocus = true;
	static HF_AppFocus instance;
	
	void Awake() {
		if (instance) {
			Destroy(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void OnApplicationFocus(bool focusStatus){
		isFocus = focusStatus;
		// OnChange fires only on a real change, so repeated calls with the same state stay silent.
		if(focusStatus != _lastState){
			if(OnChange != null) OnChange(focusStatus);
			_lastState = focusStatus;
			// Regaining focus can drop the window out of full screen, so it is forced back when
			// the player chose full screen.
			if(focusStatus && HF_UISwitchFullscreen.Instance && HF_UISwitchFullscreen.Instance.IsFullscreen) { 
				Screen.fullScreen = true;
			}
		}
    }
	
	void Update () {
		// Any mouse button pressed while the game believes it is unfocused counts as regaining
		// focus, covering platforms that miss the focus event.
		if(!isFocus && (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))) OnApplicationFocus(true);
    }
}
