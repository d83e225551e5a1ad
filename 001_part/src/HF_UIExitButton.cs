/*
 * Quits the game from a tk2d button: the press shows a screen filler object, and 0.05 s later Quit
 * notifies the ad system and calls Application.Quit.
 */
using UnityEngine;

public class HF_UIExitButton : MonoBehaviour {
	
	private tk2dButton button;

	[SerializeField]
	private GameObject screenFiller;
	private void Start () {
		button = GetComponent<tk2dButton>();
		button.ButtonPressedEvent += OnButton;
	}

	private void OnDestroy () {
		if(button){
			button.ButtonPressedEvent -= OnButton;
		}
	}

	private void OnButton(tk2dButton source){
		screenFiller.SetActive(true);
		Invoke("Quit",0.05f);
	}

	private void Quit(){
		AdSystemBridge.instance.OnApplicationQuit();
		Application.Quit();
	}
}
