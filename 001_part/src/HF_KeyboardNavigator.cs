/*
 * Turns the Enter and Escape keys into clicks on the assigned tk2d buttons for the UI screen whose
 * state name matches this GameObject's name. A static list holds the enabled navigators in enable
 * order, and only the most recently enabled one handles Escape. Enter is not limited that way.
 * Escape on the object named Pause waits 0.3 s of real time and checks the key settings again
 * before it clicks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MadLevelManager;
using UnityEngine;

public class HF_KeyboardNavigator : MonoBehaviour
{
	private void OnEnable()
	{
		HF_KeyboardNavigator.navigators.Add(this);
		if (base.GetComponent<HF_UIInfoPopUp>())
		{
			this.isInfoPopup = true;
		}
	}

	private void OnDisable()
	{
		HF_KeyboardNavigator.navigators.Remove(this);
	}

	private void OnDestroy()
	{
		base.StopAllCoroutines();
	}

	private void Update()
	{
		if (HF_BlockAll.Activated)
		{
			return;
		}
		HF_UIScreenState currentState = HF_UIController.Instance.CurrentState;
		// The levels_buttons object also responds while the world map popup is the current state.
		if (currentState.ToString() != base.gameObject.name && (currentState != HF_UIScreenState.WorldMapPopUp || base.gameObject.name != "levels_buttons"))
		{
			return;
		}
		if (HF_UIController.Instance.AllowKeyUsing && this.EnterButton && this.EnterButton.gameObject.activeSelf && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
		{
			this.EnterButton.SimulateClick();
		}
		// Info popups still handle Escape when key use or back keys are off, or when Escape was
		// already pressed.
		if (!this.isInfoPopup && (!HF_UIController.Instance.AllowKeyUsing || !HF_UIController.Instance.AllowBackKeys || HF_GameController.Instance.EscapePressed))
		{
			return;
		}
		if (HF_KeyboardNavigator.navigators.Last<HF_KeyboardNavigator>() != this)
		{
			return;
		}
		if (this.EscapeButton && Input.GetKeyDown(KeyCode.Escape))
		{
			if (base.gameObject.name == "Pause")
			{
				HF_GameController.Instance.EscapePressed = true;
				if (base.gameObject.activeInHierarchy)
				{
					base.StartCoroutine(this.DelayedSimulateClick());
				}
			}
			else
			{
				this.EscapeButton.SimulateClick();
			}
		}
	}

	private IEnumerator DelayedSimulateClick()
	{
		// Unscaled real time is used, so the wait is unaffected by Time.timeScale.
		float delayEndTime = Time.realtimeSinceStartup + 0.3f;
		while (Time.realtimeSinceStartup < delayEndTime)
		{
			yield return 0;
		}
		if (HF_UIController.Instance.AllowBackKeys && HF_UIController.Instance.AllowKeyUsing)
		{
			this.EscapeButton.SimulateClick();
		}
		yield break;
	}

	public tk2dButton EnterButton;

	public tk2dButton EscapeButton;

	private bool isInfoPopup;

	private static List<HF_KeyboardNavigator> navigators = new List<HF_KeyboardNavigator>();
}
