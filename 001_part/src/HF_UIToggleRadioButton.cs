/*
 * Toggle control that raises OnRadioToggle on every state change, whether the state is set through
 * IsOn, changed by a click or reported by the base OnToggle event.
 */
using System;
using tk2dUI;
using UnityEngine;

public class HF_UIToggleRadioButton : tk2dUIToggleControl
{
    public event Action<tk2dUIToggleButton> OnRadioToggle;

    private void Awake()
    {
        OnToggle += _onToggle;
    }

    private void OnDestroy()
    {
        OnToggle -= _onToggle;
    }

    public override bool IsOn { get { return isOn; } set {
        if (isOn != value)
        {
            isOn = value;
            SetState();
            if (OnRadioToggle != null) OnRadioToggle(this);
            
        }
    } }

    protected override void ButtonToggle()
    {
		// A click can only turn the button on, and only when it is outside a toggle group;
		// clicking a button that is already on does nothing.
		if (!isOn && !isInToggleGroup)
		{
			isOn = !isOn;
			SetState();
			if (OnRadioToggle != null) OnRadioToggle(this);
			DoSendMessage(SendMessageOnToggleMethodName, this);
		}
    }

    private void _onToggle(tk2dUIToggleButton source)
    {
        if (OnRadioToggle != null) OnRadioToggle(source);
    }

}
