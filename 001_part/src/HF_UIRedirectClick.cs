/*
 * Forwards presses on this object's tk2dButton to another button by simulating a click on it;
 * without a local button, nothing is hooked.
 */
using UnityEngine;

public class HF_UIRedirectClick : MonoBehaviour
{
    [SerializeField]
    private tk2dButton to;

    private tk2dButton btn;

    void Start()
    {
        btn = GetComponent<tk2dButton>();

        if (btn)
        {
            btn.ButtonPressedEvent += OnClick;
        }
    }

    void OnDestroy()
    {
        if (btn)
        {
            btn.ButtonPressedEvent -= OnClick;
        }
    }

    void OnClick(tk2dButton source)
    {
        to.SimulateClick();
    }
}
