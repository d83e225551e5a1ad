/*
 * Hides the system cursor while enabled, restores the earlier visibility on disable, and mirrors
 * the state into HF_SaveController's cursorOn flag.
 */
using UnityEngine;

public class HF_CursorOnOff : MonoBehaviour 
{
	private bool savedCursorState = false;

	void OnEnable () 
	{
		this.savedCursorState = Screen.showCursor;
		
		HF_SaveController.Instance.cursorOn = false;
		Screen.showCursor = false;
	}

	void OnDisable() 
	{
		Screen.showCursor = this.savedCursorState;

		HF_SaveController.Instance.cursorOn = true;
	}
}
