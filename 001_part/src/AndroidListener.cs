/*
 * Keeps the latest text and a keyboard-active flag, which starts true. ShowKeyboard and
 * HideKeyboard only flip that flag and ignore their argument. OnTextChanged stores the new text
 * and passes it to any subscribers.
 */
using System;
using UnityEngine;

public class AndroidListener : MonoBehaviour
{
    private bool m_keyboardActive = true;
    private string m_curText = string.Empty; 

    public event Action<string> OnTextChangedEvent;

    public string GetCurText()
    {
        return m_curText;    
    }

    public void SetCurText(string param)
    {
        m_curText = param;
    }

    public void ShowKeyboard(string param)
    {
        m_keyboardActive = true;
    }

    public void HideKeyboard(string param)
    {
        m_keyboardActive = false;
    }

    public void OnTextChanged(string param)
    {
        // The text is stored before the event is raised, so a handler that calls GetCurText
        // already sees the new value.
        m_curText = param;
        if (OnTextChangedEvent != null)
            OnTextChangedEvent(param);
    }

    public bool IsKeyboardActive()
    {
        return m_keyboardActive;
    }
}
