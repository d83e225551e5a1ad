/*
 * Fills the input with a new profile name on enable and shows the button only while the text is
 * not empty.
 */
using UnityEngine;

public class HF_UIActivateButtonIfText : MonoBehaviour
{
	[SerializeField]
	private GameObject button;
	
	[SerializeField]
	private tk2dUITextInput text;

	void Start ()
	{
		text.forProfileCreation = true;
	}
	
	void OnEnable()
	{
		text.Text = HF_ProfileController.Instance.GetNewName();
	}

	void Update ()
	{
		bool s = text.Text != string.Empty;
		if(button && button.activeSelf != s)
			button.SetActive(s);
	}
}
