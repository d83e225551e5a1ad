/*
 * Confirms a deletion: its button deletes the slot recorded in
 * HF_ProfileController.deletedProfile, and the handler is removed on destroy.
 */
using UnityEngine;

public class HF_ProfileDeleteButton : MonoBehaviour
{
    private tk2dButton button;

    void Start()
    {
        button = GetComponent<tk2dButton>();
        button.ButtonPressedEvent += onButton;
    }

    void OnDestroy()
    {
        if (button)
            button.ButtonPressedEvent -= onButton;
    }

    void onButton(tk2dButton source)
    {
        HF_ProfileController.Instance.DeleteProfile(HF_ProfileController.Instance.deletedProfile);
    }
}
