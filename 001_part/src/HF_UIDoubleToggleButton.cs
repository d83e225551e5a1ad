/*
 * Keeps two radio toggle buttons in opposite states: the one on this object and one assigned in
 * the inspector. Start disables the component if either is missing, forces the second to the
 * inverse of the first, and sends both buttons' toggle events to OnToggle.
 */
using UnityEngine;

public class HF_UIDoubleToggleButton : MonoBehaviour {
	
	[SerializeField]
	private HF_UIToggleRadioButton	secondButton;
	private HF_UIToggleRadioButton	button;
	
	void Start () {
		button = GetComponent<HF_UIToggleRadioButton>();
		if(button == null || secondButton == null){
			enabled = false;
			return;
		}
		secondButton.IsOn = !button.IsOn;
		button.OnRadioToggle += OnToggle;
		secondButton.OnRadioToggle += OnToggle;
	}

	void OnDestroy(){
		if(button){
			button.OnRadioToggle -= OnToggle;
		}
		if(secondButton){
			secondButton.OnRadioToggle -= OnToggle;
		}
	}
	
	public void SetState(bool isOn){
		button.IsOn = isOn;
	}
	
	/// <summary>
	/// Whichever button fired, the other one is set to its inverse.
	/// </summary>
	private void OnToggle(tk2dUIToggleButton source){
		if(source == button){
			secondButton.IsOn = !button.IsOn;
		}else{
			button.IsOn = !secondButton.IsOn;
		}
	}
}
