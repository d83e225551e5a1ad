/*
 * Sets the UI controller's current screen state to the serialized state whenever the button on
 * this object is pressed, with no further checks.
 */
using UnityEngine;

public class HF_UIShowPopUp : MonoBehaviour
{
    [SerializeField]
    private HF_UIScreenState State;

    private tk2dButton button;

    private void Start()
    {
        button = GetComponent<tk2dButton>();

        if (button == null)
        {
            return;
        }

        button.ButtonPressedEvent += OnPressed;
    }

    void OnDestroy()
    {
        if (button)
        {
            button.ButtonPressedEvent -= OnPressed;
        }
    }

    private void OnPressed(tk2dButton source)
    {
        HF_UIController.Instance.CurrentState = State;
    }
}
